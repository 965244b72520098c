/*
 * Shows a window listing video programs (episodes), optionally scoped to one series and/or one
 * medium (disc). It also lets the user filter, sort, edit, delete and bulk-edit them, and export
 * the list as HTML. The constructor sets everything up in one order: it binds the filter lists,
 * wires the model's events, sets the button icons and column bindings, creates one command per
 * context-menu item, and then starts the first fetch. Every fetch goes through FetchPrograms,
 * which passes the selected guids to the model. The model reports back through OnFetchProgress,
 * OnFetchComplete, OnNeedSelection and OnApplySelection, and GetSelection and SetSelection move
 * selections between list items and guids. Window_Loaded and Window_Closed pair the cover-art
 * subscription, and Window_Closed also cancels the fetch, unregisters the window and disposes the
 * model, in that order.
 */
using Alvotor.Utilities.Extensions;
using static EltaTo.DRADEREX.ClientTools.CoverArtCache;
using EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons;
using EltaTo.DRADEREX.MediaManager.Components;
using EltaTo.DRADEREX.MediaManager.Core;
using EltaTo.DRADEREX.MediaManager.Core.ExportTools;
using EltaTo.DRADEREX.MediaManager.UI.Commands;
using EltaTo.DRADEREX.MediaManager.UI.Components;
using EltaTo.DRADEREX.MediaManager.UI.Dialogs;
using EltaTo.DRADEREX.MediaManager.UI.Tools;
using EltaTo.DRADEREX.MediaManager.UI.ValueConverters;
using EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using EltaTo.Storage;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace EltaTo.DRADEREX.MediaManager.UI.Video
{
    /// <summary>
    /// Interaction logic for FrmVProgramList.xaml
    /// </summary>
    public partial class FrmVProgramList : Window
    {
        /// <summary>Model for accessing data.</summary>
        public VideoListModel<VProgram> Model { get; private set; }

        /// <summary>Panel for providing busy indication to user.</summary>
        BusyPanel pnlBusy = new BusyPanel();

        /// <summary>Command to add a video program.</summary>
        private AddVProgramCmd _cmdAdd;

        /// <summary>Command to edit a video program.</summary>
        private EditVProgramCmd _cmdEdit;

        /// <summary>Command to delete a video program.</summary>
        private DeleteVProgramCmd _cmdDelete;

        /// <summary>Handler registered for cover art notifications.</summary>
        private CoverArtAvailableDelegate _handlerCoverArtAvailable;

        #region Init and Deinit procedures

        /// <summary>Initialize a new instance of the class.</summary>
        /// <param name="mgrmodel">Manager Model</param>
        /// <param name="seriesGuid">Series guid to scope to.</param>
        /// <param name="seriesTitle">Series title to scope to.</param>
        /// <param name="mediumGuid">Medium guid to scope to.</param>
        /// <param name="mediumTitle">Medium title to scope to.</param>
        public FrmVProgramList(ManagerModel mgrmodel, Guid seriesGuid, string seriesTitle, Guid mediumGuid,
            string mediumTitle)
        {
            // This must run first: it creates every named control (lvItems, btnEdit,
            // lstFilterCategory, the pu* menu items) that the rest of the constructor uses.
            InitializeComponent();

            // A suffix is added only when the guid is non-empty and the title has visible text.
            // The filter itself is set below whatever the title is, so a series guid with a blank
            // title still scopes the list without changing the caption. When both scopes apply,
            // the series suffix comes first.
            if (seriesGuid != Guid.Empty && !string.IsNullOrWhiteSpace(seriesTitle))
                Title += " in Series: " + seriesTitle;

            if (mediumGuid != Guid.Empty && !string.IsNullOrWhiteSpace(mediumTitle))
                Title += " in Medium (disc): " + mediumTitle;

            // The scope filters are set before any fetch is started. Guid.Empty means "not
            // scoped": ContextMenu_Opened and AddVProgramCmd both test FilterByMedium against
            // Guid.Empty.
            Model = new VideoListModel<VProgram>(mgrmodel);
            Model.FilterByMedium = mediumGuid;
            Model.FilterBySeries = seriesGuid;
            // Paired with RemoveWindow in Window_Closed.
            Model.MgrModel.AddWindow(this); // We handle it on close
            
            // The three filter boxes share the manager model's lists. GetFilterParameters treats
            // index 0 as "no filter", so the first entry of each list never becomes a filter
            // value.
            lstFilterCategory.ItemsSource = Model.MgrModel.VCategories;
            lstFilterGenre.ItemsSource = Model.MgrModel.VGenres;
            lstFilterParticipation.ItemsSource = Model.MgrModel.VParticipants;

            // These four handlers keep the progress bar, busy panel and status text up to date
            // during a fetch, and they hand the selection to and from the model as guids.
            Model.OnNeedSelection += Model_OnNeedSelection;
            Model.OnFetchProgress += Model_OnFetchProgress;
            Model.OnFetchComplete += Model_OnFetchComplete;
            Model.OnApplySelection += Model_OnApplySelection;

            // The enabled icon is applied once here because IsEnabledChanged fires only on a
            // change, not for the starting state. The handler below swaps between the normal and
            // disabled icon each time the enabled state flips.
            ButtonTool.ApplyImageToButton(btnEdit, ResourceTool.GetIcon(IconIDs.ICON_256_KEDIT));
            btnEdit.IsEnabledChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                // The `is bool` test is false for null, so a null NewValue leaves the current icon
                // in place.
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool)(e.NewValue))
                        ButtonTool.ApplyImageToButton(btnEdit, ResourceTool.GetIcon(IconIDs.ICON_256_KEDIT));
                    else
                        ButtonTool.ApplyImageToButton(btnEdit, ResourceTool.GetIcon(IconIDs.ICON_256_KEDIT_DISABLED));
                }
            };

            // The same icon-swapping pattern as btnEdit, using the cancel icon pair.
            ButtonTool.ApplyImageToButton(btnDelete, ResourceTool.GetIcon(IconIDs.ICON_256_CANCEL));
            btnDelete.IsEnabledChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool)(e.NewValue))
                        ButtonTool.ApplyImageToButton(btnDelete, ResourceTool.GetIcon(IconIDs.ICON_256_CANCEL));
                    else
                        ButtonTool.ApplyImageToButton(btnDelete, ResourceTool.GetIcon(IconIDs.ICON_256_CANCEL_DISABLED));
                }
            };

            // The same icon-swapping pattern, using the reload icon pair for the filter button.
            ButtonTool.ApplyImageToButton(btnFilter, ResourceTool.GetIcon(IconIDs.ICON_256_AGT_RELOAD));
            btnFilter.IsEnabledChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool)(e.NewValue))
                        ButtonTool.ApplyImageToButton(btnFilter, ResourceTool.GetIcon(IconIDs.ICON_256_AGT_RELOAD));
                    else
                        ButtonTool.ApplyImageToButton(btnFilter,
                            ResourceTool.GetIcon(IconIDs.ICON_256_AGT_RELOAD_DISABLED));
                }
            };

            // The same icon-swapping pattern, using the sort icon pair.
            ButtonTool.ApplyImageToButton(btnSort, ResourceTool.GetIcon(IconIDs.ICON_256_SORT));
            btnSort.IsEnabledChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool)(e.NewValue))
                        ButtonTool.ApplyImageToButton(btnSort, ResourceTool.GetIcon(IconIDs.ICON_256_SORT));
                    else
                        ButtonTool.ApplyImageToButton(btnSort, ResourceTool.GetIcon(IconIDs.ICON_256_SORT_DISABLED));
                }
            };

            // Added at run time after InitializeComponent. As the last child of gridMain, the
            // panel draws above earlier children that share its cell, so it can cover the list
            // while a fetch runs.
            gridMain.Children.Add(pnlBusy);

            // The list shows Model.Items directly, so items the model adds, removes or changes
            // appear without any further code here. The cast requires the XAML view to be a
            // GridView; any other view throws InvalidCastException.
            lvItems.ItemsSource = Model.Items;
            GridView gridView = (GridView)lvItems.View;

            //
            // Set appropriate cell templates for some GridViewColumns
            //
            GridViewColumn columnArt = ListViewTool.GetColumn(lvItems, "Art", out GridViewColumnHeader colArtHeader);
            // Columns are found by their header text. A missing header gives null, so every column
            // setup below is guarded, and the header-click hookup has its own guard.
            if (columnArt != null)
            {
                // The art column uses a cell template rather than DisplayMemberBinding because it
                // shows an Image instead of text. The Image Source is bound one-way to ArtMD5
                // through ArtMD5ToUriConverter, built with fixed arguments.
                Binding templatebinding = new Binding("ArtMD5")
                {
                    Converter = new ArtMD5ToUriConverter(57, 40),
                    Mode = BindingMode.OneWay
                };
                // FrameworkElementFactory describes the Image that WPF creates for each row's
                // cell.
                FrameworkElementFactory factory = new FrameworkElementFactory(typeof(Image));
                factory.SetBinding(Image.SourceProperty, templatebinding);
                DataTemplate celltemplate = new DataTemplate();
                celltemplate.VisualTree = factory;
                // GridViewColumn uses CellTemplate only while DisplayMemberBinding is null, so the
                // art column must never be given a DisplayMemberBinding or the image would be
                // replaced by text.
                columnArt.CellTemplate = celltemplate;
            }
            // Sort method
            if (colArtHeader != null)
                colArtHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("Art"); };


            //
            // Setup data bindings on columns
            //

            // Guid
            GridViewColumn columnGuid = ListViewTool.GetColumn(lvItems, "Guid");
            // The Guid column has no header-click hookup, so clicking it does not re-sort.
            if (columnGuid != null)
                columnGuid.DisplayMemberBinding = new Binding("Guid");

            // Created
            GridViewColumn columnCreated = ListViewTool.GetColumn(lvItems, "Created", out GridViewColumnHeader colCreatedHeader);
            // DateTimeToStringConverter formats the Created value. Clicking the header sorts by
            // the key "Created" through ColumnClickResort.
            if (columnCreated != null)
                columnCreated.DisplayMemberBinding = new Binding("Created")
                {
                    Converter = new DateTimeToStringConverter()
                };
            // Sort method
            if (colCreatedHeader != null)
                colCreatedHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("Created"); };

            // Edited
            GridViewColumn columnEdited = ListViewTool.GetColumn(lvItems, "Edited", out GridViewColumnHeader colEditedHeader);
            // This gives the same result as the Created binding, written with an explicit
            // PropertyPath instead of the constructor argument.
            if (columnEdited != null)
                columnEdited.DisplayMemberBinding = new Binding { Converter = new DateTimeToStringConverter(), Path = new PropertyPath("Edited") };
            // Sort method
            if (colEditedHeader != null)
                colEditedHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("Edited"); };

            // Expires
            GridViewColumn columnExpires = ListViewTool.GetColumn(lvItems, "Expires", out GridViewColumnHeader colExpiresHeader);
            // Expires passes through ExpiresToStringConverter. Its header sorts by the key
            // "Expires".
            if (columnExpires != null)
            {
                columnExpires.DisplayMemberBinding = new Binding("Expires")
                {
                    Converter = new ExpiresToStringConverter()
                };
                // TargetNullValue is the text the cell shows when the bound source value is null.
                columnExpires.DisplayMemberBinding.TargetNullValue = "Never";
            }
            // Sort
            if (colExpiresHeader != null)
                colExpiresHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("Expires"); };

            // Visible
            GridViewColumn columnVisible = ListViewTool.GetColumn(lvItems, "Visible", out GridViewColumnHeader colVisibleHeader);
            // Binding a bool with no converter shows the text "True" or "False".
            if (columnVisible != null)
                columnVisible.DisplayMemberBinding = new Binding("Visible");
            // Sort method
            if (colVisibleHeader != null)
                colVisibleHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("Visible"); };

            // AllowDelete
            GridViewColumn columnAllowDelete = ListViewTool.GetColumn(lvItems, "AllowDelete", out GridViewColumnHeader colAllowDeleteHeader);
            // AllowDelete is shown as raw True/False. It is the same flag DeleteVProgramCmd checks
            // before it allows a delete.
            if (columnAllowDelete != null)
                columnAllowDelete.DisplayMemberBinding = new Binding("AllowDelete");
            // Sort method
            if (colAllowDeleteHeader != null)
                colAllowDeleteHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("AllowDelete"); };

            // AllowRefresh
            GridViewColumn columnAllowRefresh = ListViewTool.GetColumn(lvItems, "AllowRefresh", out GridViewColumnHeader colAllowRefreshHeader);
            // AllowRefresh is shown as raw True/False and can be sorted by its header.
            if (columnAllowRefresh != null)
                columnAllowRefresh.DisplayMemberBinding = new Binding("AllowRefresh");
            // Sort method
            if (colAllowRefreshHeader != null)
                colAllowRefreshHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("AllowRefresh"); };


            // Title (System)
            GridViewColumn columnTitleSystem = ListViewTool.GetColumn(lvItems, "Title (System)", out GridViewColumnHeader colTitleSystemHeader);
            // This column shows TitleSort, but its header sorts with the empty key "". That is the
            // same value GetSortParameters sets for sort-box index 0. Clicking it twice toggles
            // direction, because "" equals "" in ColumnClickResort.
            if (columnTitleSystem != null)
                columnTitleSystem.DisplayMemberBinding = new Binding("TitleSort");
            // Sort method
            if (colTitleSystemHeader != null)
                colTitleSystemHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort(""); };

            // Title (Display)
            GridViewColumn columnTitleDisplay = ListViewTool.GetColumn(lvItems, "Title (Display)", out GridViewColumnHeader colTitleDisplayHeader);
            // Shows TitleDisplay and sorts by the key "TitleDisplay", which matches sort-box index
            // 9.
            if (columnTitleDisplay != null)
                columnTitleDisplay.DisplayMemberBinding = new Binding("TitleDisplay");
            // Sort method
            if (colTitleDisplayHeader != null)
                colTitleDisplayHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("TitleDisplay"); };

            // Title (Cut Name)
            GridViewColumn columnTitleCutName = ListViewTool.GetColumn(lvItems, "Cut Name");
            // The Cut Name column has no header sort.
            if (columnTitleCutName != null)
                columnTitleCutName.DisplayMemberBinding = new Binding("TitleCutName");


            // Plot Summary
            GridViewColumn columnPlotSummary = ListViewTool.GetColumn(lvItems, "Plot Summary");
            // PlotSummary is routed through MultiLineToSingleLineConverter before display. The
            // column has no header sort.
            if (columnPlotSummary != null)
                columnPlotSummary.DisplayMemberBinding = new Binding("PlotSummary")
                {
                    Converter = new MultiLineToSingleLineConverter()
                };

            // Running Time
            GridViewColumn columnRunningTime = ListViewTool.GetColumn(lvItems, "Run Time (minutes)", out GridViewColumnHeader colRunningTimeHeader);
            // RunningTime is shown as bound with no converter. The header key "RunningTime"
            // matches sort-box index 8.
            if (columnRunningTime != null)
                columnRunningTime.DisplayMemberBinding = new Binding("RunningTime");
            // Sort method
            if (colRunningTimeHeader != null)
                colRunningTimeHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("RunningTime"); };

            // Release Date
            GridViewColumn columnReleaseDate = ListViewTool.GetColumn(lvItems, "Release Date", out GridViewColumnHeader colReleaseDateHeader);
            // ReleaseDate is shown through its default string form. The header key matches
            // sort-box index 7.
            if (columnReleaseDate != null)
                columnReleaseDate.DisplayMemberBinding = new Binding("ReleaseDate");
            // Sort method
            if (colReleaseDateHeader != null)
                colReleaseDateHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("ReleaseDate"); };

            // Audience Rating
            GridViewColumn columnMPAARating = ListViewTool.GetColumn(lvItems, "MPAA Rating", out GridViewColumnHeader colMPAARatingHeader);
            // The MultiBinding is built even when the column is missing, but it is only attached
            // when the column exists. The order of the Bindings.Add calls decides the order of
            // values the converter receives: the organisation rating first, then the user rating.
            MultiBinding bindingMergeAudienceRatings = new MultiBinding
            {
                Converter = new AudienceRatingMergeConverter()
            };
            bindingMergeAudienceRatings.Bindings.Add(new Binding("AudienceRating"));
            bindingMergeAudienceRatings.Bindings.Add(new Binding("AudienceRatingUser"));
            if (columnMPAARating != null)
                columnMPAARating.DisplayMemberBinding = bindingMergeAudienceRatings;
            // Sort method
            if (colMPAARatingHeader != null)
                colMPAARatingHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("AudienceRating"); };

            // Aspect Ratio
            GridViewColumn columnAspectRatio = ListViewTool.GetColumn(lvItems, "Aspect Ratio", out GridViewColumnHeader colAspectRatioHeader);
            // The converter receives VideoAspectRatio first and DiscAspectRatio second. The header
            // key "AspectRatio" names no single bound property; it is the same string
            // GetSortParameters sends for index 2.
            MultiBinding bindingMergeAspectRatios = new MultiBinding
            {
                Converter = new AspectRatioMergeConverter()
            };
            bindingMergeAspectRatios.Bindings.Add(new Binding("VideoAspectRatio"));
            bindingMergeAspectRatios.Bindings.Add(new Binding("DiscAspectRatio"));
            if (columnAspectRatio != null)
                columnAspectRatio.DisplayMemberBinding = bindingMergeAspectRatios;
            // Sort method
            if (colAspectRatioHeader != null)
                colAspectRatioHeader.Click +=
                    (object sender, RoutedEventArgs e) => { ColumnClickResort("AspectRatio"); };

            // Three D
            GridViewColumn columnThreeD = ListViewTool.GetColumn(lvItems, "3D");
            // ThreeD is shown through ThreeDConverter. The column has no header sort.
            if (columnThreeD != null)
                columnThreeD.DisplayMemberBinding = new Binding("ThreeD")
                {
                    Converter = new ThreeDConverter()
                };

            // Season
            GridViewColumn columnSeason = ListViewTool.GetColumn(lvItems, "Season");
            // Season and Episode bind to their *AsString properties rather than the numeric Season
            // and Episode values, and neither column has a header sort.
            if (columnSeason != null)
                columnSeason.DisplayMemberBinding = new Binding("SeasonAsString");

            // Episode
            GridViewColumn columnEpisode = ListViewTool.GetColumn(lvItems, "Episode");
            if (columnEpisode != null)
                columnEpisode.DisplayMemberBinding = new Binding("EpisodeAsString");

            // Stars
            GridViewColumn columnStars = ListViewTool.GetColumn(lvItems, "Stars");
            // StarRating is shown through StarRatingToStringConverter. The bulk star menu and the
            // submenu checks treat the range 0 to 5 as valid.
            if (columnStars != null)
                columnStars.DisplayMemberBinding = new Binding("StarRating")
                {
                    Converter = new StarRatingToStringConverter()
                };


            ///
            /// Setup commands        
            /// 

            _cmdAdd = new AddVProgramCmd(lvItems, Model);
            // Edit needs only the manager model because it opens the add/edit dialog and does not
            // change the list model itself.
            _cmdEdit = new EditVProgramCmd(lvItems, Model.MgrModel);
            // Delete gets the list model so that it can call DeleteItem and read FilterByMedium
            // when choosing the warning text.
            _cmdDelete = new DeleteVProgramCmd(lvItems, this, Model);
            // The toolbar buttons and the context-menu items share one command instance, so any
            // CanExecute state the command reports applies to both places.
            btnEdit.Command = _cmdEdit;
            btnDelete.Command = _cmdDelete;
            puAdd.Command = _cmdAdd;
            puEdit.Command = _cmdEdit;
            puDelete.Command = _cmdDelete;
            // Export is wired through Click rather than a command. Passing null makes ExportHTML
            // show the save dialog and, afterwards, the "open now?" prompt.
            puExportHTML.Click += (object sender, RoutedEventArgs e) => { ExportHTML(null); };

            // Bulk edits            
            puEditArt.Command = new BulkEditArtCmd(lvItems, this, Model);
            // Each bulk command is built with the list, this window (the owner for its dialog) and
            // the model, which applies the edit to the selected guids.
            puEditExpiresNever.Command = new BulkEditExpiresNeverCmd(lvItems, this, Model);
            puEditExpiresSet.Command = new BulkEditExpiresCmd(lvItems, this, Model);
            // One command serves both the Visible and Hidden items. The value to apply comes from
            // the CommandParameter of whichever item was clicked, and BulkEditVisibleCmd parses it
            // as a bool.
            BulkEditVisibleCmd bulkVisibleCmd = new BulkEditVisibleCmd(lvItems, this, Model);
            puEditVisibilityVisible.Command = bulkVisibleCmd;
            puEditVisibilityHidden.Command = bulkVisibleCmd;
            // All five video aspect ratio items share this command. Each item's CommandParameter
            // text is parsed by AspectRatioHelper.Parse.
            BulkEditVideoAspectRatioCmd bulkVideoAspectRatioCmd = new BulkEditVideoAspectRatioCmd(lvItems, this, Model);
            puEditVideoAspectRatioStandard.Command = bulkVideoAspectRatioCmd;
            puEditVideoAspectRatioWidescreen.Command = bulkVideoAspectRatioCmd;
            puEditVideoAspectRatioThirtyFiveMM.Command = bulkVideoAspectRatioCmd;
            puEditVideoAspectRatioCinemascope.Command = bulkVideoAspectRatioCmd;
            puEditVideoAspectRatioAnamorphic.Command = bulkVideoAspectRatioCmd;
            // Only Standard and Widescreen are offered for the disc aspect ratio, and they share
            // one command.
            BulkEditDiscAspectRatioCmd bulkDiscAspectRatioCmd = new BulkEditDiscAspectRatioCmd(lvItems, this, Model);
            puEditDiscAspectRatioStandard.Command = bulkDiscAspectRatioCmd;
            puEditDiscAspectRatioWidescreen.Command = bulkDiscAspectRatioCmd;
            // All twelve organisation rating items share one command. The rating to apply is
            // parsed from the clicked item's parameter.
            BulkEditAudienceRatingCmd bulkAudienceRatingCmd = new BulkEditAudienceRatingCmd(lvItems, this, Model);
            puEditAudienceRatingNotRated.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingX.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingUnRated.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingNC17.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingTVMA.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingR.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingTV14.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingPG13.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingPG.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingG.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingTVY7.Command = bulkAudienceRatingCmd;
            puEditAudienceRatingTVY.Command = bulkAudienceRatingCmd;
            // This is a separate command for the user's own rating. It has the same twelve items
            // and stores its value through EditPrograms_AudienceRatingUser instead.
            BulkEditAudienceRatingUserCmd bulkMPAARatingUserCmd = new BulkEditAudienceRatingUserCmd(lvItems, this, Model);
            puEditAudienceRatingUserNotRated.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserX.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserUnRated.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserNC17.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserTVMA.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserR.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserTV14.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserPG13.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserPG.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserG.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserTVY7.Command = bulkMPAARatingUserCmd;
            puEditAudienceRatingUserTVY.Command = bulkMPAARatingUserCmd;
            puEditReleaseDate.Command = new BulkEditReleaseDateCmd(lvItems, this, Model);
            puEditRunningTime.Command = new BulkEditRunningTimeCmd(lvItems, this, Model);
            // "Movie" and "Set" share one command. The command sets season 0 directly when the
            // parameter is "0" and otherwise opens the season dialog.
            BulkEditSeasonCmd bulkSeasonCmd = new BulkEditSeasonCmd(lvItems, this, Model);
            puEditSeasonMovie.Command = bulkSeasonCmd;
            puEditSeasonSet.Command = bulkSeasonCmd;
            puEditEpisode.Command = new BulkEditEpisodeCmd(lvItems, this, Model);
            // The six star items (none, 1 to 5) share one command, which parses the parameter as
            // an integer.
            BulkEditStarRatingCmd bulkStarRatingCmd = new BulkEditStarRatingCmd(lvItems, this, Model);
            puEditStarRatingNone.Command = bulkStarRatingCmd;
            puEditStarRating1.Command = bulkStarRatingCmd;
            puEditStarRating2.Command = bulkStarRatingCmd;
            puEditStarRating3.Command = bulkStarRatingCmd;
            puEditStarRating4.Command = bulkStarRatingCmd;
            puEditStarRating5.Command = bulkStarRatingCmd;
            // The category, genre and participant editors each open a list dialog seeded from the
            // first selected program.
            puEditCategories.Command = new BulkEditCategoriesCmd(lvItems, this, Model);
            puEditGenres.Command = new BulkEditGenresCmd(lvItems, this, Model);
            puEditParticipants.Command = new BulkEditParticipantsCmd(lvItems, this, Model);
            // The series editor opens a series picker seeded from the first selected program.
            puEditSeries.Command = new BulkEditSeriesCmd(lvItems, this, Model);

            // The first fetch starts only after the busy panel, bindings and commands exist,
            // because fetch progress and completion update pnlBusy, pbarProgress and txtStatus.
            FetchPrograms();
        }


        /// <summary>React to list view double click.</summary>
        private void lvItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // This guard runs before the edit command reads SelectedItem.
            if (lvItems == null)
                return;

            // This calls the command's execute delegate directly rather than through ICommand, so
            // no CanExecute is consulted. With nothing selected the cast of null succeeds, and the
            // command returns when the program is null. A double-click on empty space therefore
            // opens nothing.
            _cmdEdit.DoExecute(null, null, (VProgram)lvItems.SelectedItem);
        }


        /// <summary>Subscribe to cover art notifications on load.</summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The delegate is kept in a field so that Window_Closed removes the exact instance
            // that was added.
            _handlerCoverArtAvailable = new CoverArtAvailableDelegate(CoverArtCache_OnCoverArtAvailable);
            Model.MgrModel.OnCoverArtAvailable += _handlerCoverArtAvailable;
        }


        /// <summary>Perform final deallocation tasks.</summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The cover-art handler is removed first so that no new notifications reach a closing
            // list. The fetch is cancelled before the model is disposed, and RemoveWindow undoes
            // the AddWindow call made in the constructor.
            Model.MgrModel.OnCoverArtAvailable -= _handlerCoverArtAvailable;
            Model.CancelFetch();
            Model.MgrModel.RemoveWindow(this);
            Model.Dispose();
        }
        #endregion


        #region ContextMenu event handlers

        /// <summary>
        /// Runs each time the list's context menu opens, so the Add item's visibility follows the
        /// current medium scope.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Add is shown only when the list is scoped to a medium. This is the same test
            // AddVProgramCmd uses for CanExecute, because a new program needs a medium to belong
            // to.
            if (Model.FilterByMedium.Equals(Guid.Empty))
                puAdd.Visibility = Visibility.Collapsed;
            else
                puAdd.Visibility = Visibility.Visible;
        }


        /// <summary>Event handler for context menu about to be displayed.</summary>
        private void puEditBulk_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // reset all properties
            puEditExpiresNever.IsChecked = false;
            // Every checkable item is cleared first, so a check mark left from an earlier
            // selection cannot carry over to the current one.
            puEditVisibilityVisible.IsChecked = false;
            puEditVisibilityHidden.IsChecked = false;
            puEditVideoAspectRatioStandard.IsChecked = false;
            puEditVideoAspectRatioWidescreen.IsChecked = false;
            puEditVideoAspectRatioThirtyFiveMM.IsChecked = false;
            puEditVideoAspectRatioCinemascope.IsChecked = false;
            puEditVideoAspectRatioAnamorphic.IsChecked = false;
            puEditDiscAspectRatioStandard.IsChecked = false;
            puEditDiscAspectRatioWidescreen.IsChecked = false;
            puEditAudienceRatingNotRated.IsChecked = false;
            puEditAudienceRatingX.IsChecked = false;
            puEditAudienceRatingUnRated.IsChecked = false;
            puEditAudienceRatingNC17.IsChecked = false;
            puEditAudienceRatingTVMA.IsChecked = false;
            puEditAudienceRatingR.IsChecked = false;
            puEditAudienceRatingTV14.IsChecked = false;
            puEditAudienceRatingPG13.IsChecked = false;
            puEditAudienceRatingPG.IsChecked = false;
            puEditAudienceRatingG.IsChecked = false;
            puEditAudienceRatingTVY7.IsChecked = false;
            puEditAudienceRatingTVY.IsChecked = false;
            puEditAudienceRatingUserNotRated.IsChecked = false;
            puEditAudienceRatingUserX.IsChecked = false;
            puEditAudienceRatingUserUnRated.IsChecked = false;
            puEditAudienceRatingUserNC17.IsChecked = false;
            puEditAudienceRatingUserTVMA.IsChecked = false;
            puEditAudienceRatingUserR.IsChecked = false;
            puEditAudienceRatingUserTV14.IsChecked = false;
            puEditAudienceRatingUserPG13.IsChecked = false;
            puEditAudienceRatingUserPG.IsChecked = false;
            puEditAudienceRatingUserG.IsChecked = false;
            puEditAudienceRatingUserTVY7.IsChecked = false;
            puEditAudienceRatingUserTVY.IsChecked = false;
            puEditSeasonMovie.IsChecked = false;
            puEditStarRatingNone.IsChecked = false;
            puEditStarRating1.IsChecked = false;
            puEditStarRating2.IsChecked = false;
            puEditStarRating3.IsChecked = false;
            puEditStarRating4.IsChecked = false;
            puEditStarRating5.IsChecked = false;

            // The early returns below keep every item unchecked unless exactly one VProgram is
            // selected. With several programs selected, no single value could be shown as current.
            if (lvItems == null)
                return;

            if (lvItems.SelectedItems == null || lvItems.SelectedItems.Count != 1)
                return;

            // SelectedItem is the one selected entry here, because the count was just checked to
            // be 1.
            VProgram p = lvItems.SelectedItem as VProgram;

            if (p == null)
                return;

            // set checked properties

            puEditExpiresNever.IsChecked = p.Expires == DateTime.MinValue;

            // Visible and Hidden get opposite values, so exactly one of them is checked.
            puEditVisibilityVisible.IsChecked = p.Visible;
            puEditVisibilityHidden.IsChecked = !p.Visible;

            // Only five video aspect ratio values have menu items. A program whose value is any
            // other AspectRatio ends with none of them checked.
            puEditVideoAspectRatioStandard.IsChecked = (p.VideoAspectRatio == AspectRatio.Standard);
            puEditVideoAspectRatioWidescreen.IsChecked =
                (p.VideoAspectRatio == AspectRatio.Widescreen);
            puEditVideoAspectRatioThirtyFiveMM.IsChecked =
                (p.VideoAspectRatio == AspectRatio.ThirtyFiveMM);
            puEditVideoAspectRatioCinemascope.IsChecked =
                (p.VideoAspectRatio == AspectRatio.Cinemascope);
            puEditVideoAspectRatioAnamorphic.IsChecked =
                (p.VideoAspectRatio == AspectRatio.Anamorphic);

            // The disc aspect ratio offers only Standard and Widescreen. Any other value leaves
            // both unchecked.
            puEditDiscAspectRatioStandard.IsChecked = (p.DiscAspectRatio == AspectRatio.Standard);
            puEditDiscAspectRatioWidescreen.IsChecked =
                (p.DiscAspectRatio == AspectRatio.Widescreen);

            // The twelve organisation rating items are each compared with AudienceRating, so at
            // most one of them ends up checked.
            puEditAudienceRatingNotRated.IsChecked = (p.AudienceRating == AudienceRating.NotRated);
            puEditAudienceRatingX.IsChecked = (p.AudienceRating == AudienceRating.X);
            puEditAudienceRatingUnRated.IsChecked = (p.AudienceRating == AudienceRating.Unrated);
            puEditAudienceRatingNC17.IsChecked = (p.AudienceRating == AudienceRating.NC17);
            puEditAudienceRatingTVMA.IsChecked = (p.AudienceRating == AudienceRating.TVMA);
            puEditAudienceRatingR.IsChecked = (p.AudienceRating == AudienceRating.R);
            puEditAudienceRatingTV14.IsChecked = (p.AudienceRating == AudienceRating.TV14);
            puEditAudienceRatingPG13.IsChecked = (p.AudienceRating == AudienceRating.PG13);
            puEditAudienceRatingPG.IsChecked = (p.AudienceRating == AudienceRating.PG);
            puEditAudienceRatingG.IsChecked = (p.AudienceRating == AudienceRating.G);
            puEditAudienceRatingTVY7.IsChecked = (p.AudienceRating == AudienceRating.TVY7);
            puEditAudienceRatingTVY.IsChecked = (p.AudienceRating == AudienceRating.TVY);

            // The user rating items mirror the organisation rating items but compare against
            // AudienceRatingUser.
            puEditAudienceRatingUserNotRated.IsChecked =
                (p.AudienceRatingUser == AudienceRating.NotRated);
            puEditAudienceRatingUserX.IsChecked = (p.AudienceRatingUser == AudienceRating.X);
            puEditAudienceRatingUserUnRated.IsChecked =
                (p.AudienceRatingUser == AudienceRating.Unrated);
            puEditAudienceRatingUserNC17.IsChecked = (p.AudienceRatingUser == AudienceRating.NC17);
            puEditAudienceRatingUserTVMA.IsChecked = (p.AudienceRatingUser == AudienceRating.TVMA);
            puEditAudienceRatingUserR.IsChecked = (p.AudienceRatingUser == AudienceRating.R);
            puEditAudienceRatingUserTV14.IsChecked = (p.AudienceRatingUser == AudienceRating.TV14);
            puEditAudienceRatingUserPG13.IsChecked = (p.AudienceRatingUser == AudienceRating.PG13);
            puEditAudienceRatingUserPG.IsChecked = (p.AudienceRatingUser == AudienceRating.PG);
            puEditAudienceRatingUserG.IsChecked = (p.AudienceRatingUser == AudienceRating.G);
            puEditAudienceRatingUserTVY7.IsChecked = (p.AudienceRatingUser == AudienceRating.TVY7);
            puEditAudienceRatingUserTVY.IsChecked =
                (p.AudienceRatingUser == AudienceRating.TVY);

            // Season 0 means a movie, matching the "0" parameter that BulkEditSeasonCmd applies
            // without a dialog. The "Set" item is never checked.
            puEditSeasonMovie.IsChecked = (p.Season == 0);

            // Only ratings 0 to 5 have items. For example, a StarRating of 7 would leave all six
            // items unchecked.
            puEditStarRatingNone.IsChecked = (p.StarRating == 0);
            puEditStarRating1.IsChecked = (p.StarRating == 1);
            puEditStarRating2.IsChecked = (p.StarRating == 2);
            puEditStarRating3.IsChecked = (p.StarRating == 3);
            puEditStarRating4.IsChecked = (p.StarRating == 4);
            puEditStarRating5.IsChecked = (p.StarRating == 5);
        }

        #endregion


        #region Event handlers

        /// <summary>Event handler for selection changed in list.</summary>
        private void lvItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The status text has three forms. For example, 12 items with 3 selected shows "12
            // video programs (episodes), 3 selected"; 12 items with none selected drops the
            // suffix; an empty list shows "No video programs (episodes)".
            if (lvItems.Items.Count > 0)
            {
                if (lvItems.SelectedItems != null && lvItems.SelectedItems.Count > 0)
                    txtStatus.Text = lvItems.Items.Count.ToString() + " video programs (episodes), " +
                        lvItems.SelectedItems.Count.ToString() + " selected";
                else
                    txtStatus.Text = lvItems.Items.Count.ToString() + " video programs (episodes)";
            }
            else
            {
                txtStatus.Text = "No video programs (episodes)";
            }
        }


        /// <summary>Event handler for VideoListModel.OnNeedSelection delegate.</summary>
        /// <param name="selectedItemGuids">List that will be filled with currently selected items.</param>
        private void Model_OnNeedSelection(ref List<Guid> selectedItemGuids)
        {
            // The ref parameter is replaced with a new list from GetSelection rather than having
            // items added to the caller's list.
            selectedItemGuids = GetSelection();
        }

        /// <summary>Event handler for VideoListModel.OnFetchProgress delegate.</summary>
        /// <param name="percent">0-100 value denoting progress.</param>
        /// <param name="total">Total number of items being fetched.</param>
        /// <param name="count">Number of items fetched so far.</param>
        private void Model_OnFetchProgress(int percent, int count, int total)
        {
            // For example, percent 40, count 20 and total 50 set the bar to 40, the panel to
            // "Loading... 40%" and the status to "20/50 video programs (episodes)...".
            pbarProgress.Value = percent;

            pnlBusy.Status = "Loading... " + percent.ToString() + "%";

            txtStatus.Text = count.ToString() + "/" + total.ToString() + " video programs (episodes)...";
        }

        /// <summary>Event handler for VideoListModel.OnFetchComplete delegate.</summary>
        private void Model_OnFetchComplete()
        {
            // The busy panel is hidden rather than collapsed, and the bar is reset to 0 so that
            // the next fetch starts from empty. The status reflects the final Model.Items count.
            pnlBusy.Visibility = Visibility.Hidden;
            pnlBusy.Status = "";

            pbarProgress.Value = 0;

            if (Model.Items.Count == 0)
                txtStatus.Text = "No video programs (episodes)";
            else
                txtStatus.Text = Model.Items.Count.ToString() + " video programs (episodes)";
        }


        /// <summary>Event handler for VideoListModel.OnApplySelection delegate.</summary>
        /// <param name="selectedItemGuids">Guids of the items to select.</param>
        private void Model_OnApplySelection(List<Guid> selectedItemGuids)
        {
            // The model supplies guids, and SetSelection turns them back into selected list items.
            SetSelection(selectedItemGuids);
        }
        #endregion


        #region CoverArt notification handler

        /// <summary>Event handler for CoverArtCache.OnCoverArtAvailable delegate.</summary>
        private void CoverArtCache_OnCoverArtAvailable(object sender, string md5,
            MediaKind kind, int height, int width, FileInfo location)
        {
            // BeginInvoke queues the work on the list's dispatcher, so the items are touched only
            // on its thread whatever thread raised the notification. It returns without waiting
            // for that work to run.
            lvItems.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                // The refresh happens only when a file location came with the notification and
                // ReallyExists accepts it.
                if (location != null && location.ReallyExists())
                {
                    // Every VProgram in the list is notified, whatever md5 arrived. Raising the
                    // ArtMD5 change makes the art cell binding run its converter again, so newly
                    // available art can appear.
                    foreach (object item in lvItems.Items)
                    {
                        if (item != null && item is VProgram)
                            ((VProgram)(item)).TriggerPropertyChanged("ArtMD5");
                    }
                }
            }));
        }
        #endregion


        #region Internal procedures

        /// <summary>Get the list of currently selected item guids.</summary>
        private List<Guid> GetSelection()
        {
            // Returns the guids in SelectedItems order, skipping anything that is not a VProgram.
            // With nothing selected the list is empty rather than null.
            List<Guid> list = new List<Guid>();

            foreach (object item in this.lvItems.SelectedItems)
                if (item is VProgram)
                    list.Add(((VProgram)item).Guid);

            return list;
        }


        /// <summary>Set selected items.</summary>
        private void SetSelection(List<Guid> list)
        {
            // The selected value is reset first. A null or empty list returns right after that, so
            // nothing is reselected.
            this.lvItems.SelectedValue = null;

            if (list == null || list.Count == 0)
                return;

            // Each list item is checked against the guid list with List.Contains, so the cost
            // grows with items times guids. Each match is scrolled into view in turn, so the last
            // match in list order is the one left on screen.
            foreach (object item in this.lvItems.Items)
            {
                if (item is VProgram)
                {
                    if (list.Contains(((VProgram)item).Guid))
                    {
                        this.lvItems.SelectedItems.Add(item);
                        this.lvItems.ScrollIntoView(item);
                    }
                }
            }
        }


        /// <summary>Set filter parameters on model based on form fields.</summary>
        private void GetFilterParameters()
        {
            /* Category */
            Model.FilterCategory = "";
            // Index 0 is the "no filter" entry, and an empty FilterCategory goes to the model in
            // that case. A selected entry that is not a string also leaves the filter empty.
            if (lstFilterCategory.SelectedIndex > 0)
            {
                object item = lstFilterCategory.SelectedItem;

                if (item != null && item is string)
                    Model.FilterCategory = (string)item;
            }

            /* Genre */
            Model.FilterGenre = "";
            if (lstFilterGenre.SelectedIndex > 0)
            {
                object item = lstFilterGenre.SelectedItem;

                if (item != null && item is string)
                    Model.FilterGenre = (string)item;
            }

            /* Participant */
            Model.FilterParticipation = null;
            // A chosen participant becomes a one-element Participation array that carries the
            // participant's name with ParticipantKind.Unknown. Without a choice the filter is
            // null, not an empty array.
            if (lstFilterParticipation.SelectedIndex > 0)
            {
                object item = lstFilterParticipation.SelectedItem;

                if (item != null && item is Participant)
                {
                    Model.FilterParticipation = new Participation[] { new Participation(((Participant)item).Name, ParticipantKind.Unknown) };
                }
            }

            /* Keywords search */
            Model.FilterSearchTerms = null;
            // Whitespace-only text gives null terms. Otherwise the text is split on single spaces
            // with no empty-entry removal, so "drama  war" yields "drama", "" and "war".
            if (!string.IsNullOrWhiteSpace(txtFilterKeywords.Text))
                Model.FilterSearchTerms = txtFilterKeywords.Text.Split(new char[] { ' ' });
        }


        /// <summary>Set sort parameters on model based on form fields.</summary>
        private void GetSortParameters()
        {
            // Index 0, and any index outside 1 to 10, leave SortByField as "". For example, index
            // 9 gives "TitleDisplay". These keys are the same strings the column headers pass to
            // ColumnClickResort.
            Model.SortByField = "";
            if (lstSortField.SelectedIndex > 0)
            {
                switch (lstSortField.SelectedIndex)
                {
                    case 1:
                        Model.SortByField = "Art";
                        break;
                    case 2:
                        Model.SortByField = "AspectRatio";
                        break;
                    case 3:
                        Model.SortByField = "AudienceRating";
                        break;
                    case 4:
                        Model.SortByField = "Created";
                        break;
                    case 5:
                        Model.SortByField = "Edited";
                        break;
                    case 6:
                        Model.SortByField = "Expires";
                        break;
                    case 7:
                        Model.SortByField = "ReleaseDate";
                        break;
                    case 8:
                        Model.SortByField = "RunningTime";
                        break;
                    case 9:
                        Model.SortByField = "TitleDisplay";
                        break;
                    case 10:
                        Model.SortByField = "Visible";
                        break;
                }
            }

            // An indeterminate (null) IsChecked counts as ascending.
            Model.SortAscending = (optSortAsc.IsChecked ?? true);
        }


        /// <summary>Resort programs based on GridView column being clicked.</summary>
        /// <param name="sortby">The name of the field we are going to be sorting by.</param>
        private void ColumnClickResort(string sortby)
        {
            // The comparison ignores case. Clicking the same column again flips the direction; a
            // different column starts ascending. For example, Created, Created, Edited gives
            // Created ascending, then Created descending, then Edited ascending. The sort box and
            // option buttons are not updated to match.
            if (Model.SortByField.Equals(sortby, StringComparison.OrdinalIgnoreCase))
                Model.SortAscending = !Model.SortAscending;
            else
            {
                Model.SortByField = sortby;
                Model.SortAscending = true;
            }

            FetchPrograms();
        }


        /// <summary>Fetch VPrograms from manager in order and apply filters.</summary>
        private void FetchPrograms()
        {
            // The UI is reset to its starting "busy" state before the model is asked for items, so
            // progress events build from 0%.
            pbarProgress.Value = 0;
            txtStatus.Text = "Fetching video programs (episodes)...";

            pnlBusy.Visibility = Visibility.Visible;
            pnlBusy.Status = "Loading... 0%";

            // The guids selected now are passed to the model along with the fetch request.
            Model.FetchItems(GetSelection());
        }


        /// <summary>Export as HTML.</summary>
        private bool ExportHTML(FileInfo fileInfo = null)
        {
            // Prompts appear only when the method chose the file itself. A caller-supplied
            // FileInfo is written without the confirmation prompt.
            bool verbose = false;

            if (fileInfo == null)
            {
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Title = "Export HTML";
                dlg.FileName = "VideoPrograms";
                dlg.DefaultExt = ".htm";
                dlg.AddExtension = true;
                dlg.Filter = "Html documents|*.htm;*.html";
                dlg.OverwritePrompt = true;

                bool? result = dlg.ShowDialog();

                // ShowDialog returns a nullable bool. Only true produces a file; Cancel or close
                // leaves fileInfo null and the method returns false below.
                if (result == true)
                    fileInfo = new FileInfo(dlg.FileName);

                verbose = true;
            }

            if (fileInfo == null)
                return false;

            // Setup target folders
            DirectoryInfo coverArtDirInfo = fileInfo.Directory.CreateSubdirectory(fileInfo.NameWithoutExtension() + "_files");

            // The cover-art subfolder is made next to the target file, named from the file name
            // plus "_files". Any existing HTML file is deleted before it is written again.
            if (fileInfo.Exists)
                fileInfo.Delete();

            // Export all relevant cover art and create the HTML content
            ManagerCore.GetInstance().CoverArtCache.Export(MediaKind.Video, coverArtDirInfo);
            // Cover art is exported into the subfolder before the HTML is written. The HTML
            // receives the subfolder's name and a ToList snapshot of Model.Items. The finally
            // block disposes the writer even when building the HTML throws.
            StreamWriter writer = new StreamWriter(fileInfo.FullName);
            try { writer.Write(HTMLExportTool.VProgram_List(coverArtDirInfo.Name, Model.Items.ToList())); }
            finally { if (writer != null) writer.Dispose(); }

            if (verbose)
            {
                // get confirmation and launch browser
                if (MessageBox.Show("HTML successfully exported.\r\n" +
                    "Would you like to open the file now?", "HTML Export",
                    MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) == MessageBoxResult.OK)
                {
                    // Any exception from starting the file is caught and shown as a browser error,
                    // so a failure here does not change the return value.
                    try { Process.Start(fileInfo.FullName); }
                    catch
                    {
                        MessageBox.Show("Unable to open web browser",
                                "Web Browser Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }

            // The result is true once the file is written, whether or not the user chose to open
            // it.
            return true;
        }
        #endregion


        #region Button event handlers

        private void btnFilter_Click(object sender, RoutedEventArgs e)
        {
            // Filter fields are copied into the model before refetching. The sort settings already
            // on the model are left as they are.
            GetFilterParameters();
            FetchPrograms();
        }


        private void btnSort_Click(object sender, RoutedEventArgs e)
        {
            // Sort fields are copied into the model before refetching. The filter settings already
            // on the model are left as they are.
            GetSortParameters();
            FetchPrograms();
        }
        #endregion


        #region Command implementations

        /// <summary>Command to Add a new video program.</summary>
        private class AddVProgramCmd : GenericCommand
        {
            /// <summary>
            /// Add is allowed only while the list is scoped to a medium, the same rule
            /// ContextMenu_Opened uses for the menu item.
            /// </summary>
            public AddVProgramCmd(ListView lvItems, VideoListModel<VProgram> model)
            {
                DoCanExecute += (object parameter) =>
                {
                    return (!model.FilterByMedium.Equals(Guid.Empty));
                };

                DoExecute += (object parameter) =>
                {
                    if (model == null)
                        return;

                    if (model.MgrModel == null)
                        return;

                    // A medium with no programs loaded adds nothing, because the defaults below
                    // are copied from an existing program.
                    if (model.Items.Count <= 0)
                        return;

                    // The first item in the current order supplies art, aspect ratios, ratings,
                    // release date, running time, season, categories, genres, participants and
                    // series. The episode number is computed instead.
                    VProgram model0 = model.Items[0];
                    // The next episode is one past the largest Episode in the list. For example,
                    // episodes 1, 2 and 5 give 6. Starting from 0 means that if every episode is 0
                    // or below, the result is 1.
                    double nextEpisodeValue = 0;

                    foreach (VProgram p in model.Items)
                        if (p.Episode > nextEpisodeValue)
                            nextEpisodeValue = p.Episode;

                    nextEpisodeValue++;

                    DlgVProgramAddEdit dlg = new DlgVProgramAddEdit(model.MgrModel);

                    // The new program is attached to the list's medium through FilterByMedium.
                    dlg.ExecuteAdd(model.FilterByMedium, model0.ArtMD5, model0.DiscAspectRatio, model0.VideoAspectRatio,
                        model0.AudienceRating, model0.AudienceRatingUser, model0.ReleaseDate, model0.RunningTime,
                        model0.Season, nextEpisodeValue, model0.Categories, model0.Genres, model0.Participants, 
                        model0.Series);
                };
            }
        }


        /// <summary>Command to Edit an existing video program.</summary>
        private class EditVProgramCmd : ListViewSelectedOneCommand<VProgram>
        {
            public EditVProgramCmd(ListView lv, ManagerModel mgrmodel)
                : base(lv)
            {
                // Nothing happens without a program or a manager model. Otherwise the add/edit
                // dialog opens in edit mode on that program.
                DoExecute += delegate (ListView sender, object parameter, VProgram program)
                {
                    if (program == null)
                        return;

                    if (mgrmodel == null)
                        return;

                    DlgVProgramAddEdit dlg = new DlgVProgramAddEdit(mgrmodel);
                    dlg.ExecuteEdit(program);
                };
            }
        }


        /// <summary>Command to Delete an existing vidoe program.</summary>
        private class DeleteVProgramCmd : ListViewSelectedOneCommand<VProgram>
        {
            public DeleteVProgramCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, VProgram program)
                {
                    if (program == null)
                        return;

                    // Deletion is refused with a message when the program's AllowDelete flag is
                    // false. The flag is shown in the AllowDelete column.
                    if (!program.AllowDelete)
                    {
                        MessageBox.Show(
                            "This video program (episode) does not permit deletion.\r" +
                            "This can be changed by editing the basic settings" +
                            " of the item.",
                            "Delete Blocked", MessageBoxButton.OK, MessageBoxImage.Error);

                        return;
                    }

                    DlgDeleteWarning dlg = new DlgDeleteWarning();
                    MessageBoxResult result;

                    // When the list is scoped to a medium and this is its only program, the
                    // warning says the medium will go too. Both branches end in the same
                    // DeleteItem call.
                    if (!model.FilterByMedium.Equals(Guid.Empty) && lv.Items.Count == 1)
                    {
                        // we are deleting the program in the edit mode, and we will delete
                        // the parent medium as well
                        result = dlg.Execute(
                            "Delete Video Program (episode) & Medium (disc)",
                            "Deleting \"" + program.TitleDisplay + "\" from this medium (dosc) will result in the deletion" +
                            " of the entire medium (disc).\n\n" +
                            "This cannot be undone.");
                    }
                    else
                    {
                        result = dlg.Execute(
                               "Delete Video Program (episode)",
                               "You are about to delete \"" + program.TitleDisplay + "\".\n\n" +
                               "This cannot be undone.");
                    }

                    // Only OK deletes. The model is given the program's Guid rather than the
                    // object.
                    if (result == MessageBoxResult.OK)
                        model.DeleteItem(program.Guid);
                };
            }
        }

        /// <summary>Command to Bulk Edit Cover Art.</summary>
        private class BulkEditArtCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditArtCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                // Multi-selection commands receive both the selected programs and their guids.
                // Edits are applied by guid, and the item list is used only to seed dialogs.
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    FileInfo coverArtFile = null;

                    OpenFileDialog ofdImageChooser = new OpenFileDialog();
                    ofdImageChooser.Filter = "Image Files|*.png;*.jpg;*.jpeg;*.bmp";
                    ofdImageChooser.Title = "Select new Cover Art";

                    bool? result = ofdImageChooser.ShowDialog();
                    // Only a true dialog result yields a file. Cancel returns without any change.
                    if (result == true)
                        coverArtFile = new FileInfo(ofdImageChooser.FileName);

                    if (coverArtFile == null)
                        return;

                    // The file's existence is checked again before it is opened, with an error
                    // message if it has gone.
                    if (!coverArtFile.Exists)
                    {
                        MessageBox.Show("The selected image file could not be found.",
                            "File Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    // The chosen image is opened read-only and handed to the model, which applies
                    // it to every selected program.
                    FileStream fs = new FileStream(coverArtFile.FullName, FileMode.Open, FileAccess.Read);
                    model.EditPrograms_CoverArt(guids, fs, true);
                };
            }
        }

        /// <summary>Command to Bulk Edit Expires (never).</summary>
        private class BulkEditExpiresNeverCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditExpiresNeverCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    // DateTime.MinValue is the "never expires" value, the same value the submenu
                    // compares against.
                    model.EditPrograms_Expires(guids, DateTime.MinValue);
                };
            }
        }


        /// <summary>Command to Bulk Edit Expires (set).</summary>
        private class BulkEditExpiresCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditExpiresCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    DlgEditExpires dlg = new DlgEditExpires();
                    dlg.Owner = window;
                    // The dialog is seeded with the first selected program's expiry. A non-null
                    // result is applied to all selected programs; null means the user cancelled.
                    DateTime? starttime = dlg.Execute(items[0].Expires);

                    if (starttime != null)
                        model.EditPrograms_Expires(guids, starttime.Value);
                };
            }
        }


        /// <summary>Command to Bulk Edit Visible.</summary>
        private class BulkEditVisibleCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditVisibleCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    // The parameter text is parsed as a bool, case-insensitively, so "True" and
                    // "false" both work. Text that does not parse changes nothing.
                    if (Boolean.TryParse(parameter.ToString(), out bool newvalue))
                        model.EditPrograms_Visible(guids, newvalue);
                };
            }
        }


        /// <summary>Command to Bulk Edit Video Aspect Ratio.</summary>
        private class BulkEditVideoAspectRatioCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditVideoAspectRatioCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    // The parameter text of the clicked menu item selects the ratio, which is then
                    // written to every selected program.
                    AspectRatio ar = AspectRatioHelper.Parse(parameter.ToString());
                    model.EditPrograms_VideoAspectRatio(guids, ar);
                };
            }
        }


        /// <summary>Command to Bulk Edit Disc Aspect Ratio.</summary>
        private class BulkEditDiscAspectRatioCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditDiscAspectRatioCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    // The same parsing as the video ratio command, but the value is stored as the
                    // disc aspect ratio.
                    AspectRatio ar = AspectRatioHelper.Parse(parameter.ToString());
                    model.EditPrograms_DiscAspectRatio(guids, ar);
                };
            }
        }


        /// <summary>Command to Bulk Edit Organisation's Audience Rating.</summary>
        private class BulkEditAudienceRatingCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditAudienceRatingCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    // The parameter text names the rating applied to all selected programs as the
                    // organisation rating.
                    AudienceRating ar = AudienceRatingHelper.Parse(parameter.ToString());
                    model.EditPrograms_AudienceRating(guids, ar);
                };
            }
        }


        /// <summary>Command to Bulk Edit User Audience Rating.</summary>
        private class BulkEditAudienceRatingUserCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditAudienceRatingUserCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    // The same parsing as the organisation rating command, but the value is stored
                    // as the user's own rating.
                    AudienceRating ar = AudienceRatingHelper.Parse(parameter.ToString());
                    model.EditPrograms_AudienceRatingUser(guids, ar);
                };
            }
        }


        /// <summary>Command to Bulk Edit Release Date.</summary>
        private class BulkEditReleaseDateCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditReleaseDateCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    DlgEditReleaseDate dlg = new DlgEditReleaseDate();
                    dlg.Owner = window;
                    // The dialog is seeded from the first selected program.
                    ReleaseDate reldate = dlg.Execute(items[0].ReleaseDate);

                    // A null result, or one that fails IsValid, leaves every program unchanged.
                    if (reldate != null && reldate.IsValid())
                        model.EditPrograms_ReleaseDate(guids, reldate);
                };
            }
        }


        /// <summary>Command to Bulk Edit Running Time.</summary>
        private class BulkEditRunningTimeCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditRunningTimeCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    DlgEditRunningTime dlg = new DlgEditRunningTime();
                    dlg.Owner = window;
                    // The dialog is seeded with the first program's running time. Null means
                    // cancel; otherwise the minutes are applied to all selected programs.
                    int? runningtime = dlg.Execute(items[0].RunningTime);

                    if (runningtime != null)
                        model.EditPrograms_RunningTime(guids, (int)(runningtime));
                };
            }
        }


        /// <summary>Command to Bulk Edit Season.</summary>
        private class BulkEditSeasonCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditSeasonCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    // Parameter "0" sets season 0 (movie) on all selected programs without a
                    // dialog. Any other parameter, or null, opens the season dialog instead.
                    if (parameter != null && parameter.ToString().Equals("0"))
                    {
                        // set season for all the items to 0 (not part of a series)
                        // indicates it is a movie
                        model.EditPrograms_Season(guids, 0);
                    }
                    else
                    {
                        DlgEditSeason dlg = new DlgEditSeason();
                        dlg.Owner = window;
                        // The dialog is seeded with the first program's season. A null result
                        // changes nothing.
                        double? season = dlg.Execute(items[0].Season);

                        if (season != null)
                            model.EditPrograms_Season(guids, (double)(season));
                    }
                };
            }
        }


        /// <summary>Command to Bulk Edit Episode.</summary>
        private class BulkEditEpisodeCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditEpisodeCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    DlgEditEpisode dlg = new DlgEditEpisode();
                    dlg.Owner = window;
                    // The dialog is seeded with the first selected program's episode. Every
                    // selected program receives the same number, so for example three programs set
                    // to 4 all become episode 4.
                    double? episode = dlg.Execute(items[0].Episode);

                    if (episode != null)
                        model.EditPrograms_Episode(guids, (double)(episode));
                };
            }
        }


        /// <summary>Command to Bulk Edit Star Rating.</summary>
        private class BulkEditStarRatingCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditStarRatingCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    // The parameter text is parsed as an integer. For example, "3" applies three
                    // stars to all selected programs; non-numeric text changes nothing.
                    if (Int32.TryParse(parameter.ToString(), out int newvalue))
                        model.EditPrograms_StarRating(guids, newvalue);
                };
            }
        }


        /// <summary>Command to Bulk Edit VCategoryList.</summary>
        private class BulkEditCategoriesCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditCategoriesCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    DlgEditVCategoryList dlg = new DlgEditVCategoryList();
                    dlg.Owner = window;
                    // The dialog gets the first program's categories and the manager's full
                    // category list. A non-null result is sent to the model for all selected
                    // guids.
                    List<CategoryInSomething> list = dlg.Execute(items[0].Categories, model.MgrModel.VCategories);

                    if (list != null)
                        model.EditPrograms_Categories(guids, list);
                };
            }
        }


        /// <summary>Command to Bulk Edit VGenreList.</summary>
        private class BulkEditGenresCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditGenresCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    DlgEditVGenreList dlg = new DlgEditVGenreList();
                    dlg.Owner = window;
                    // The same pattern as categories, using the first program's genres and the
                    // manager's genre list.
                    List<GenreInSomething> list = dlg.Execute(items[0].Genres, model.MgrModel.VGenres);

                    if (list != null)
                        model.EditPrograms_Genres(guids, list);
                };
            }
        }


        /// <summary>Command to Bulk Edit VParticipantList.</summary>
        private class BulkEditParticipantsCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditParticipantsCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    DlgEditVParticipantList dlg = new DlgEditVParticipantList();
                    dlg.Owner = window;
                    // The same pattern as categories, using the first program's participants and
                    // the manager's participant list.
                    List<ParticipantInSomething> list = dlg.Execute(items[0].Participants, model.MgrModel.VParticipants);

                    if (list != null)
                        model.EditPrograms_Participants(guids, list);
                };
            }
        }

        /// <summary>Command to Bulk Edit Series.</summary>
        private class BulkEditSeriesCmd : ListViewSelectedMultiCommand<VProgram>
        {
            public BulkEditSeriesCmd(ListView lv, Window window, VideoListModel<VProgram> model)
                : base(lv)
            {
                DoExecute += delegate (ListView sender, object parameter, List<VProgram> items, List<Guid> guids)
                {
                    DlgSelectVSeries dlg = new DlgSelectVSeries(model.MgrModel);
                    dlg.Owner = window;
                    // The picker is seeded with the first program's series. A null guid means
                    // cancel; any other guid is assigned to all selected programs.
                    Guid? guid = dlg.Execute(items[0].Series);

                    if (guid != null)
                        model.EditPrograms_Series(guids, guid.Value);
                };
            }
        }
        #endregion

    }
}
