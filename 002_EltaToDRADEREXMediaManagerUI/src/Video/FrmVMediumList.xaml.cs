/*
 * Shows video media (discs) in a WPF list window and lets the user filter, sort, export and edit
 * them through a VideoListModel that loads items in the background. The constructor wires the
 * model's events, builds each column's binding and header-click resort, creates the commands
 * shared by toolbar buttons and popup menu items, and then starts the first fetch. FetchMediums
 * shows the busy panel and hands the current selection to the model. The model reports back
 * through OnFetchProgress and OnFetchComplete, and it asks for and returns the selection as Guid
 * lists, which GetSelection and SetSelection translate to and from list items. Filter and sort
 * controls are copied into model properties only when their buttons are clicked. Window_Loaded and
 * Window_Closed subscribe and unsubscribe cover-art notifications, and Window_Closed also tears
 * down the model.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Alvotor.Utilities.Extensions;

using EltaTo.DRADEREX.ClientTools;
using EltaTo.DRADEREX.MediaManager.Components;
using EltaTo.DRADEREX.MediaManager.Core;
using EltaTo.DRADEREX.MediaManager.Core.ExportTools;
using EltaTo.DRADEREX.MediaManager.UI;
using EltaTo.DRADEREX.MediaManager.UI.Commands;
using EltaTo.DRADEREX.MediaManager.UI.Components;
using EltaTo.DRADEREX.MediaManager.UI.Dialogs;
using EltaTo.DRADEREX.MediaManager.UI.Tools;
using EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs;
using EltaTo.DRADEREX.MediaManager.UI.ValueConverters;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using EltaTo.Storage;

namespace EltaTo.DRADEREX.MediaManager.UI.Video
{
    /// <summary>
    /// Interaction logic for FrmVMediumList.xaml
    /// </summary>
    public partial class FrmVMediumList : Window
    {
        #region --- Private Data ---

        /// <summary>
        /// List model that holds the items and the filter and sort state. It is created once in the
        /// constructor and disposed in Window_Closed.
        /// </summary>
        private VideoListModel<VMedium> _model = null;

        /// <summary>
        /// Busy overlay that the constructor adds to gridMain. FetchMediums shows it and
        /// Model_OnFetchComplete hides it again.
        /// </summary>
        private BusyPanel pnlBusy = new BusyPanel();

        /// <summary>
        /// These commands are kept in fields so the toolbar button and the popup menu item for the
        /// same action share one instance. The double-click handler also reuses _cmdEdit.
        /// </summary>
        private EditVMediumCmd _cmdEdit = null;
        private DeleteVMediumCmd _cmdDelete = null;
        private ViewVMediumProgramsCmd _cmdViewPrograms = null;

        /// <summary>
        /// Holds the handler added in Window_Loaded so that Window_Closed removes that same handler
        /// from the manager model.
        /// </summary>
        private CoverArtCache.CoverArtAvailableDelegate _handlerCoverArtAvailable = null;

        #endregion --- Private Data: Dependancies ---

        #region --- Public Properties ---

        /// <summary>
        /// The setter is private and is only called in the constructor, so the model stays the same
        /// for the whole life of the window.
        /// </summary>
        public VideoListModel<VMedium> Model
        {
            get { return _model; }
            private set { _model = value; }
        }

        #endregion --- Public Properties ---

        #region --- Constructors ---

        /// <summary>
        /// The order of setup matters: model and events first, then icons, busy panel, columns and
        /// commands. FetchMediums runs last, once every handler it relies on is attached.
        /// </summary>
        public FrmVMediumList(ManagerModel mgrmodel)
        {
            InitializeComponent();

            // Registering the window with the shared manager model is undone by RemoveWindow in
            // Window_Closed.
            this.Model = new VideoListModel<VMedium>(mgrmodel);
            this.Model.MgrModel.AddWindow(this);

            // Filter controls:
            this.lstFilterCategory.ItemsSource = this.Model.MgrModel.VCategories;
            // GetFilterParameters ignores index 0 of each of these three lists, so the first entry
            // of each bound collection never becomes a filter value.
            this.lstFilterGenre.ItemsSource = this.Model.MgrModel.VGenres;
            this.lstFilterParticipation.ItemsSource = this.Model.MgrModel.VParticipants;

            //
            this.Model.OnNeedSelection += Model_OnNeedSelection;
            // OnNeedSelection and OnApplySelection let the model read and restore the selection as
            // Guids. The two fetch events drive the progress bar, the busy panel and the status
            // text.
            this.Model.OnFetchProgress += Model_OnFetchProgress;
            this.Model.OnFetchComplete += Model_OnFetchComplete;
            this.Model.OnApplySelection += Model_OnApplySelection;

            // MenuItems don't implicitly inherit IsEnabled from Button, so we do this:
            ButtonTool.ApplyImageToButton(this.btnEdit, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_KEDIT));
            // Each button gets its normal icon now and then swaps between the normal and _DISABLED
            // icon each time IsEnabled flips. For command-bound buttons, IsEnabled follows the
            // command's CanExecute. The same pattern repeats for the four buttons below.
            this.btnEdit.IsEnabledChanged += (sender, e) =>
            {
                // The type check guards the cast, so a null or non-bool NewValue leaves the icon
                // unchanged.
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool)e.NewValue == true)
                    {
                        ButtonTool.ApplyImageToButton(this.btnEdit, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_KEDIT));
                    }
                    else
                    {
                        ButtonTool.ApplyImageToButton(this.btnEdit, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_KEDIT_DISABLED));
                    }
                }
            };

            ButtonTool.ApplyImageToButton(this.btnDelete, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_CANCEL));
            this.btnDelete.IsEnabledChanged += (sender, e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool)e.NewValue == true)
                    {
                        ButtonTool.ApplyImageToButton(this.btnDelete, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_CANCEL));
                    }
                    else
                    {
                        ButtonTool.ApplyImageToButton(this.btnDelete, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_CANCEL_DISABLED));
                    }
                }
            };

            // btnFilter and btnSort have no Command here, so they use the Click handlers at the
            // end of the class.
            ButtonTool.ApplyImageToButton(this.btnFilter, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_AGT_RELOAD));
            this.btnFilter.IsEnabledChanged += (sender, e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool)e.NewValue == true)
                    {
                        ButtonTool.ApplyImageToButton(this.btnFilter, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_AGT_RELOAD));
                    }
                    else
                    {
                        ButtonTool.ApplyImageToButton(this.btnFilter, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_AGT_RELOAD_DISABLED));
                    }
                }
            };

            ButtonTool.ApplyImageToButton(this.btnSort, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_SORT));
            this.btnSort.IsEnabledChanged += (sender, e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool)e.NewValue == true)
                    {
                        ButtonTool.ApplyImageToButton(this.btnSort, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_SORT));
                    }
                    else
                    {
                        ButtonTool.ApplyImageToButton(this.btnSort, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_SORT_DISABLED));
                    }
                }
            };

            // This button's enabled state follows _cmdViewPrograms, which is assigned to it
            // further down.
            ButtonTool.ApplyImageToButton(this.btnViewPrograms, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_DEMO));
            this.btnViewPrograms.IsEnabledChanged += (sender, e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool)e.NewValue == true)
                    {
                        ButtonTool.ApplyImageToButton(this.btnViewPrograms, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_DEMO));
                    }
                    else
                    {
                        ButtonTool.ApplyImageToButton(this.btnViewPrograms, ResourceTool.GetIcon(EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons.IconIDs.ICON_256_DEMO_DISABLED));
                    }
                }
            };

            //
            this.gridMain.Children.Add(this.pnlBusy);

            // List View:
            this.lvItems.ItemsSource = this.Model.Items;

            GridView gv = (GridView)this.lvItems.View;

            // GetColumn looks up a column by its header text and returns null if no column has it,
            // so a missing column is skipped. The header from the out parameter is used to hook up
            // click-to-resort. Columns fetched without it (Guid, Regions, Programs, User Rating,
            // Stars) cannot be resorted by clicking their header.
            GridViewColumn gvc = null;
            GridViewColumnHeader gvch = null;

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Art", out gvch);
            if (gvc != null)
            {
                // The Art column needs an image rather than text, so it gets a cell template built
                // in code: an Image whose Source binds ArtMD5 through the converter with the two
                // numbers passed as they stand. CoverArtCache_OnCoverArtAvailable raises a change
                // on ArtMD5 so this converter runs again once art arrives.
                var binding = new Binding("ArtMD5") 
                { 
                    Converter = new EltaTo.DRADEREX.MediaManager.UI.ValueConverters.ArtMD5ToUriConverter(57, 40),
                    Mode = BindingMode.OneWay
                };

                var fec = new FrameworkElementFactory(typeof(Image));
                fec.SetBinding(Image.SourceProperty, binding);

                var dt = new DataTemplate();
                dt.VisualTree = fec;

                gvc.CellTemplate = dt;
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("Art"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Guid");
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Guid");
            }

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Created", out gvch);
            if (gvc != null)
            {
                // Created and Edited both go through DateTimeToStringConverter. Their header
                // clicks resort by the same names that GetSortParameters uses for cases 4 and 6.
                gvc.DisplayMemberBinding = new Binding("Created") { Converter = new DateTimeToStringConverter() };
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("Created"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Edited", out gvch);
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Edited") { Converter = new DateTimeToStringConverter() };
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("Edited"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Expires", out gvch);
            if (gvc != null)
            {
                // When the Expires value is null, the binding shows "Never" instead of running the
                // converter on it.
                gvc.DisplayMemberBinding = new Binding("Expires") 
                { 
                    Converter = new ExpiresToStringConverter(),
                    TargetNullValue = "Never"
                };
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("Expires"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Visible", out gvch);
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Visible");
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("Visible"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "AllowDelete", out gvch);
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("AllowDelete");
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("AllowDelete"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "AllowRefresh", out gvch);
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("AllowRefresh");
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("AllowRefresh"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Title (System)", out gvch);
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Title");
            }
            // Clicking this header passes an empty string. That is the same value
            // GetSortParameters writes when the first sort entry is chosen, and a second click
            // only flips SortAscending.
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort(""); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Title (Display)", out gvch);
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("TitleDisplay");
            }
            // The display title sorts by "TitleDisplay", which matches case 11 of
            // GetSortParameters.
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("TitleDisplay"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Kind", out gvch);
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Kind");
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("Kind"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Regions");
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("RegionIDs");
            }

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Disc", out gvch);
            if (gvc != null)
            {
                // The cell shows DiscNSC, but the header click sorts by "DiscCount". The sort key
                // is a name handed to the model, not the bound property.
                gvc.DisplayMemberBinding = new Binding("DiscNSC");
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("DiscCount"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Programs");
            if (gvc != null)
            {
                // From here on, columns bind into the item's Aggregate object through dotted
                // property paths.
                gvc.DisplayMemberBinding = new Binding("Aggregate.ProgramCount");
            }

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Run Time (total minutes)", out gvch);
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Aggregate.RunningTime");
            }
            // The sort keys passed from these aggregate headers ("RunningTime", "ReleaseDate",
            // "AudienceRating", "AspectRatio") are the same strings GetSortParameters produces.
            // ColumnClickResort compares them case-insensitively.
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("RunningTime"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Release Date (earliest)", out gvch);
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Aggregate.ReleaseDate");
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("ReleaseDate"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Rating (least friendly)", out gvch);
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Aggregate.AudienceRating");
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("AudienceRating"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "User Rating (most friendly)");
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Aggregate.AudienceRatingUser");
            }

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Aspect Ratio (widest)", out gvch);
            if (gvc != null)
            {
                // The MultiBinding becomes the column's DisplayMemberBinding.
                // AspectRatioMergeConverter receives the bound values as an array, in the order
                // they are added below.
                var mb = new MultiBinding()
                {
                    Converter = new EltaTo.DRADEREX.MediaManager.UI.ValueConverters.AspectRatioMergeConverter()
                };
                mb.Bindings.Add(new Binding("Aggregate.VideoAspectRatio"));
                mb.Bindings.Add(new Binding("Aggregate.VideoAspectRatio"));

                if (gvc != null)
                    gvc.DisplayMemberBinding = mb;
            }
            if (gvch != null)
                gvch.Click += (sender, e) => { ColumnClickResort("AspectRatio"); };

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Stars (Max)");
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Aggregate.StarRatingPeak");
            }

            //
            gvc = ListViewTool.GetColumn(this.lvItems, "Stars (Avg)");
            if (gvc != null)
            {
                gvc.DisplayMemberBinding = new Binding("Aggregate.StarRatingAverage");
            }

            // Commands:
            _cmdEdit = new EditVMediumCmd(lvItems, this.Model.MgrModel);
            _cmdDelete = new DeleteVMediumCmd(lvItems, this, this.Model);
            _cmdViewPrograms = new ViewVMediumProgramsCmd(lvItems, this.Model.MgrModel);

            this.btnEdit.Command = _cmdEdit;
            this.btnDelete.Command = _cmdDelete;
            this.btnViewPrograms.Command = _cmdViewPrograms;

            // Popup items share the button's command instances, so each menu entry is enabled
            // exactly when its button is.
            this.puEdit.Command = _cmdEdit;
            this.puViewPrograms.Command = _cmdViewPrograms;
            this.puDelete.Command = _cmdDelete;
            // Export uses a plain Click and calls ExportHTML with no file, which makes it ask for
            // a path.
            this.puExportHTML.Click += (sender, e) => { ExportHTML(); };
            // The bulk series command exists only in the popup menu, so it is created inline and
            // not kept in a field.
            this.puEditSeries.Command = new BulkEditSeriesCmd(lvItems, this, this.Model);

            //
            FetchMediums();
        }

        /// <summary>
        /// The cover-art handler is created and subscribed here, and Window_Closed removes it.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _handlerCoverArtAvailable = new CoverArtCache.CoverArtAvailableDelegate(CoverArtCache_OnCoverArtAvailable);
            this.Model.MgrModel.OnCoverArtAvailable += _handlerCoverArtAvailable;
        }

        /// <summary>
        /// Teardown mirrors setup. The cover-art handler is removed, any running fetch is
        /// cancelled, the window is unregistered from the manager that the constructor added it to,
        /// and only then is the model disposed.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.Model.MgrModel.OnCoverArtAvailable -= _handlerCoverArtAvailable;

            this.Model.CancelFetch();
            this.Model.MgrModel.RemoveWindow(this);
            this.Model.Dispose();
        }

        #endregion --- Constructor ---

        #region --- ListView  Methods ---

        /// <summary>
        /// Builds the status line from the item count and the selected count. For example, 120
        /// items with 3 selected gives "120 video mediums (discs), 3 selected", and an empty list
        /// gives "No video mediums (discs)".
        /// </summary>
        private void lvItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lvItems.Items.Count > 0)
            {
                if (lvItems.SelectedItems != null && lvItems.SelectedItems.Count > 0)
                {
                    txtStatus.Text = lvItems.Items.Count.ToString() + " video mediums (discs), " + lvItems.SelectedItems.Count.ToString() + " selected";
                }
                else
                {
                    txtStatus.Text = lvItems.Items.Count.ToString() + " video mediums (discs)";
                }
            }
            else
            {
                txtStatus.Text = "No video mediums (discs)";
            }
        }

        /// <summary>
        /// Calls the edit command's DoExecute delegate directly with the selected item. With no
        /// selection, the cast yields null and the delegate returns without opening a dialog.
        /// </summary>
        private void lvItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lvItems == null)
                return;

            EditVMediumCmd cmd = _cmdEdit as EditVMediumCmd;
            cmd.DoExecute(null, null, (VMedium)lvItems.SelectedItem);
        }

        #endregion --- ListView Methods ---

        #region --- VideoListModel Methods ---

        /// <summary>
        /// Fills the model's ref list with the Guids of the currently selected rows.
        /// </summary>
        private void Model_OnNeedSelection(ref List<Guid> selectedItemGuids)
        {
            selectedItemGuids = GetSelection();
        }

        /// <summary>
        /// percent goes to both the progress bar and the busy text. count and total go to the
        /// status line, so 40 of 160 reads "40/160 video mediums (discs)...".
        /// </summary>
        private void Model_OnFetchProgress(int percent, int count, int total)
        {
            this.pbarProgress.Value = percent;
            this.pnlBusy.Status = "Loading... " + percent.ToString() + "%";
            this.txtStatus.Text = count.ToString() + "/" + total.ToString() + " video mediums (discs)...";
        }

        /// <summary>
        /// Hides the busy panel, resets the bar to 0 and rewrites the status from the final
        /// Model.Items count, with a separate wording for zero items.
        /// </summary>
        private void Model_OnFetchComplete()
        {
            this.pnlBusy.Visibility = Visibility.Hidden;
            this.pnlBusy.Status = "";
            this.pbarProgress.Value = 0;

            if (this.Model.Items.Count == 0)
                this.txtStatus.Text = "No video mediums (discs)";
            else
                this.txtStatus.Text = this.Model.Items.Count.ToString() + " video mediums (discs)";
        }

        /// <summary>
        /// The model hands back a Guid list after a fetch, and SetSelection matches it against the
        /// new rows.
        /// </summary>
        private void Model_OnApplySelection(List<Guid> selectedItemGuids)
        {
            SetSelection(selectedItemGuids);
        }

        #endregion --- VideoListModel Methods ---

        #region --- CoverArtCache ---

        /// <summary>
        /// The notification may come from another thread, so the work is queued on lvItems'
        /// dispatcher. Nothing happens unless the reported file exists. The md5 is not compared
        /// with the items; every VMedium in the list raises a change on ArtMD5, so every Art cell
        /// is converted again.
        /// </summary>
        private void CoverArtCache_OnCoverArtAvailable(object sender, string md5, MediaKind kind, int height, int width, FileInfo location)
        {
            // Unique handling for VMedium lists:
            this.lvItems.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
            {
                if (location != null && location.ReallyExists())
                {
                    foreach (var item in this.lvItems.Items)
                    {
                        if (item == null)
                            continue;
                        if (item is VMedium == false)
                            continue;

                        ((VMedium)item).TriggerPropertyChanged("ArtMD5");
                    }
                }
            }));
         }

        #endregion --- CoverArtCache ---

        #region --- Utility ---

        /// <summary>
        /// Collects the Guid of each selected VMedium and skips any other item type. With nothing
        /// selected it returns an empty list, not null.
        /// </summary>
        private List<Guid> GetSelection()
        {
            List<Guid> selectedItemGuids = new List<Guid>();

            foreach (var item in this.lvItems.SelectedItems)
            {
                if (item is VMedium)
                {
                    selectedItemGuids.Add(((VMedium)item).Guid);
                }
            }

            return selectedItemGuids;
        }

        /// <summary>
        /// Clears the selection first, then selects every row whose Guid is in the list and scrolls
        /// each one into view, so the last match found stays visible. A null or empty list leaves
        /// nothing selected, and duplicate Guids change nothing because only Contains is checked.
        /// </summary>
        private void SetSelection(List<Guid> list)
        {
            this.lvItems.SelectedValue = null;

            if (list == null || list.Count == 0)
                return;

            foreach (var item in this.lvItems.Items)
            {
                if (item is VMedium)
                {
                    if (list.Contains(((VMedium)item).Guid))
                    {
                        this.lvItems.SelectedItems.Add(item);
                        this.lvItems.ScrollIntoView(item);
                    }
                }
            }
        }

        /// <summary>
        /// Each filter is reset to empty or null before it is read. It is then set only when an
        /// entry past index 0 is chosen and has the expected type, so deselecting a list clears its
        /// filter.
        /// </summary>
        private void GetFilterParameters()
        {
            this.Model.FilterCategory = "";
            if (lstFilterCategory.SelectedIndex > 0)
            {
                var category = this.lstFilterCategory.SelectedItem;
                if (category != null && category is string)
                    this.Model.FilterCategory = (string)category;
            }

            this.Model.FilterGenre = "";
            if (lstFilterGenre.SelectedIndex > 0)
            {
                var genre = this.lstFilterGenre.SelectedItem;
                if (genre != null && genre is string)
                    this.Model.FilterGenre = (string)genre;
            }

            this.Model.FilterParticipation = null;
            if (lstFilterParticipation.SelectedIndex > 0)
            {
                var participant = this.lstFilterParticipation.SelectedItem;
                if (participant != null && participant is Participant)
                {
                    // A chosen participant becomes a one-element Participation array, built from
                    // the participant's name with ParticipantKind.Unknown.
                    this.Model.FilterParticipation = new Participation[1];
                    this.Model.FilterParticipation[0] = new Participation(((Participant)participant).Name, ParticipantKind.Unknown);
                }
            }

            this.Model.FilterSearchTerms = null;
            if (!String.IsNullOrWhiteSpace(this.txtFilterKeywords.Text))
            {
                // Keywords are split on single spaces only, so "war drama" gives two terms, while
                // a double space between them adds an empty term.
                this.Model.FilterSearchTerms = this.txtFilterKeywords.Text.Split(new char[] { ' ' });
            }
        }

        /// <summary>
        /// Maps the sort list's index to a field name. Index 0, or any index past 12, leaves
        /// SortByField empty; index 4, for example, gives "Created". A null IsChecked on optSortAsc
        /// counts as ascending.
        /// </summary>
        private void GetSortParameters()
        {
            this.Model.SortByField = "";
            if (lstSortField.SelectedIndex > 0)
            {
                switch (lstSortField.SelectedIndex)
                {
                    case 1: this.Model.SortByField = "Art"; break;
                    case 2: this.Model.SortByField = "AspectRatio"; break;
                    case 3: this.Model.SortByField = "AudienceRating"; break;
                    case 4: this.Model.SortByField = "Created"; break;
                    case 5: this.Model.SortByField = "DiscCount"; break;
                    case 6: this.Model.SortByField = "Edited"; break;
                    case 7: this.Model.SortByField = "Expires"; break;
                    case 8: this.Model.SortByField = "Kind"; break;
                    case 9: this.Model.SortByField = "ReleaseDate"; break;
                    case 10: this.Model.SortByField = "RunningTime"; break;
                    case 11: this.Model.SortByField = "TitleDisplay"; break;
                    case 12: this.Model.SortByField = "Visible"; break;
                }
            }

            this.Model.SortAscending = this.optSortAsc.IsChecked ?? true;
        }

        /// <summary>
        /// Clicking the header of the current sort field flips the direction, and any other header
        /// switches to that field ascending. Clicking "Created" twice therefore gives Created
        /// ascending, then Created descending. This does not update lstSortField, so a later
        /// btnSort click replaces the header choice.
        /// </summary>
        private void ColumnClickResort(string sortby)
        {
            if (this.Model.SortByField.Equals(sortby, StringComparison.OrdinalIgnoreCase))
            {
                this.Model.SortAscending = !this.Model.SortAscending;
            }
            else
            {
                this.Model.SortByField = sortby;
                this.Model.SortAscending = true;
            }

            FetchMediums();
        }

        /// <summary>
        /// Calls the model FecthItems, preserving the current selection
        /// </summary>
        private void FetchMediums()
        {
            // Puts the UI into its loading state before the fetch starts, so progress events begin
            // from 0. The selection captured here is what the model later returns through
            // OnApplySelection.
            this.pbarProgress.Value = 0;
            this.txtStatus.Text = "Fetching video mediums (discs)...";
            this.pnlBusy.Visibility = Visibility.Visible;
            this.pnlBusy.Status = "Loading... 0%";

            // Retrieve from database on separate thread... pass selection along:
            this.Model.FetchItems(GetSelection());
        }

        /// <summary>
        /// With no file given, it asks for one through a save dialog, and cancelling returns false.
        /// Otherwise it creates a "&lt;name&gt;_files" folder beside the file, exports the video
        /// cover art into it, and writes HTML built from the current Model.Items, passing the
        /// folder name in. For example, VideoMediums.htm gets the folder VideoMediums_files.
        /// </summary>
        private bool ExportHTML(FileInfo fileInfo = null)
        {
            bool interactive = false;
            if (fileInfo == null)
            {
                //
                var dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Title = "Export HTML";
                dlg.FileName = "VideoMediums";
                dlg.DefaultExt = ".htm";
                dlg.AddExtension = true;
                dlg.Filter = "Html documents|*.htm;*.html";
                dlg.OverwritePrompt = true;

                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    fileInfo = new FileInfo(dlg.FileName);
                }

                // Only the dialog path is interactive, so the success prompt is not shown when a
                // file is passed in.
                interactive = true;
            }

            if (fileInfo == null)
                return false;

            // Export -covers-
            var folder = fileInfo.Directory.CreateSubdirectory(fileInfo.NameWithoutExtension() + "_files");
            // The folder is created before any existing file is deleted; then the writer below
            // creates the file again.
            if (fileInfo.Exists)
                fileInfo.Delete();

            var core = ManagerCore.GetInstance(null, null);
            core.CoverArtCache.Export(Storage.MediaKind.Video, folder);

            // The finally block disposes the writer even if generating the HTML throws, so the
            // file handle is released.
            var tw = new StreamWriter(fileInfo.FullName);
            try
            {
                tw.Write(HTMLExportTool.VMedium_List(folder.Name, this.Model.Items.ToList()));
            }
            finally
            {
                if (tw != null)
                    tw.Dispose();
            }

            if (interactive == true)
            {
                // Only OK opens the file. Process.Start hands the path to the shell, and any
                // exception it throws is reported with an error box instead of propagating.
                if (MessageBox.Show("HTML successfully exported.\r\nWould you like to open the file now?", 
                    "HTML Export", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                {
                    try
                    {
                        Process.Start(fileInfo.FullName);
                    }
                    catch
                    {
                        MessageBox.Show("Unable to open web browser", "Web Browser Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }

            return true;
        }

        #endregion --- Utility ---

        #region --- QuickBar Events ---

        /// <summary>
        /// Copies the filter controls into the model and then fetches again. Changing a filter list
        /// alone does nothing until this button is clicked.
        /// </summary>
        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            GetFilterParameters();

            FetchMediums();
        }

        /// <summary>
        /// Reads the sort list and direction into the model and refetches, replacing any order set
        /// by a header click.
        /// </summary>
        private void btnSort_Click(object sender, RoutedEventArgs e)
        {
            GetSortParameters();

            FetchMediums();
        }

        #endregion --- QuickBar Events ---

        #region --- Commands ---

        /// <summary>
        /// Acts on one selected VMedium supplied by the ListViewSelectedOneCommand base. It returns
        /// early without a manager model or an item, and otherwise opens the add/edit dialog for
        /// that medium.
        /// </summary>
        private class EditVMediumCmd : ListViewSelectedOneCommand<VMedium>
        {
            public EditVMediumCmd(ListView lv, ManagerModel mgrmodel)
                : base(lv)
            {
                this.DoExecute += (sender, parameter, medium) =>
                {
                    // Need mgrmodel and a selected item:
                    if (mgrmodel == null)
                        return;
                    if (medium == null)
                        return;

                    // Show dialog:
                    DlgVMediumAddEdit dlg = new DlgVMediumAddEdit(mgrmodel);
                    dlg.Execute(medium);
                };
            }
        }

        /// <summary>
        /// Refuses with a message when the medium's AllowDelete is false. Otherwise it asks for
        /// confirmation in a dialog owned by the window, and only an OK result deletes the item by
        /// Guid through the list model.
        /// </summary>
        private class DeleteVMediumCmd : ListViewSelectedOneCommand<VMedium>
        {
            public DeleteVMediumCmd(ListView lv, Window window, VideoListModel<VMedium> model)
                : base(lv)
            {
                this.DoExecute += (sender, parameter, medium) =>
                {
                    // Need an item and window to own the dialog:
                    if (medium == null)
                        return;

                    // Need to be able to delete:
                    if (medium.AllowDelete == false)
                    {
                        MessageBox.Show("This video medium (disc) does not permit deletion.\rThis can be changed by editing the basic settings of the item.",
                            "Delete Blocked", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }

                    // Show delete-warning box:
                    DlgDeleteWarning dlg = new DlgDeleteWarning();
                    dlg.Owner = window;
                    MessageBoxResult result = dlg.Execute("Delete Video Medium (disc)",
                        "You are about to delete \"" + medium.TitleDisplay + "\".\n\nThis cannot be undone.");

                    if (result == MessageBoxResult.OK)
                    {
                        model.DeleteItem(medium.Guid);
                    }
                };
            }
        }

        /// <summary>
        /// Opens the program list window for the selected medium, passing its Guid and display
        /// title. The first two arguments are Guid.Empty and an empty string as given.
        /// </summary>
        private class ViewVMediumProgramsCmd : ListViewSelectedOneCommand<VMedium>
        {
            public ViewVMediumProgramsCmd(ListView lv, ManagerModel mgrmodel)
                : base(lv)
            {
                this.DoExecute += (sender, parameter, medium) =>
                {
                    // Need mgrmodel and a selected item:
                    if (mgrmodel == null)
                        return;
                    if (medium == null)
                        return;

                    // Show window:
                    mgrmodel.ShowVProgramListWindow(Guid.Empty, "", medium.Guid, medium.TitleDisplay);
                };
            }
        }

        /// <summary>
        /// Works on all selected rows through the ListViewSelectedMultiCommand base. It asks for a
        /// series starting from Guid.Empty and does nothing if the dialog returns null.
        /// </summary>
        private class BulkEditSeriesCmd : ListViewSelectedMultiCommand<VMedium>
        {
            public BulkEditSeriesCmd(ListView lv, Window window, VideoListModel<VMedium> model)
                : base(lv)
            {
                this.DoExecute += (sender, parameter, items, guids) =>
                {
                    var dlg = new DlgSelectVSeries(model.MgrModel);
                    dlg.Owner = window;

                    var result = dlg.Execute(Guid.Empty);
                    if (result != null)
                    {
                        // Collects the program Guids of every selected medium without removing
                        // duplicates, so two discs with 3 and 4 programs send 7 Guids to
                        // EditPrograms_Series.
                        List<Guid> progGuids = new List<Guid>();
                        foreach (var x in items)
                        {
                            foreach (var g in x.Programs)
                            {
                                progGuids.Add(g);
                            }
                        }

                        model.EditPrograms_Series(progGuids, result.Value);
                    }
                };
            }
        }

        #endregion --- Commands ---
    }
}
