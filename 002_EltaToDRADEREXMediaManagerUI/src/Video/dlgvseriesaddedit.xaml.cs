/*
 * Shows a WPF dialog that either creates a new video series or edits an existing one. Callers
 * construct it with a ManagerModel and then call ExecuteAdd or ExecuteEdit, which set Op,
 * configure tabs and buttons, and show the window modally. In edit mode, series fields are bound
 * into the controls, and the cover-art viewer's image requests are answered from the core's
 * cover-art lookup by the series' ArtMD5. OK hands the form values to an edit agent obtained from
 * the core, and the agent's completion callback restores the UI, reports errors, raises a
 * simulated add or edit notification and sets DialogResult. The running agent is shared under
 * _agentLocker, so Cancel, Close and a new start all cancel whatever is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.IO;
using EltaTo.DRADEREX.MediaManager.Components;
using EltaTo.DRADEREX.MediaManager.UI.Components;
using EltaTo.Media.Generic;
using EltaTo.Media.Video;
using EltaTo.DRADEREX.MediaManager.Core;
using static EltaTo.DRADEREX.ClientTools.CoverArtCache;
using EltaTo.Storage;


namespace EltaTo.DRADEREX.MediaManager.UI.Video
{
    /// <summary>
    /// Interaction logic for DlgVSeriesAddEdit.xaml
    /// </summary>
    public partial class DlgVSeriesAddEdit : Window
    {

        /// <summary>
        /// Mode chosen by ExecuteAdd or ExecuteEdit; it decides which tabs show, whether cover art
        /// is looked up, which agent call runs and which notification is simulated. It stays None
        /// until one of those methods runs.
        /// </summary>
        protected enum Operation
        {
            None,
            Add,
            Edit
        }

        private Operation _op;
        private ManagerModel _mgrmodel;
        /// <summary>
        /// Guards every read and write of _agent made by CancelAgent and StartAgent.
        /// </summary>
        private object _agentLocker = new object();
        /// <summary>
        /// Agent for the add or edit currently in progress, or null when nothing is pending;
        /// CancelAgent clears it.
        /// </summary>
        private EltaTo.DRADEREX.ClientTools.Agent.Video.Editor.EditVideoAgent<VSeries> _agent;
        private VSeries _series;
        private CoverArtViewer coverArtViewer;
        /// <summary>
        /// Kept in a field so Window_Closed removes the same delegate that Window_Loaded added.
        /// </summary>
        private CoverArtAvailableDelegate _handlerCoverArtAvailable;

        protected Operation Op
        {
            get
            {
                return this._op;
            }
            private set
            {
                this._op = value;
            }
        }

        public ManagerModel MgrModel
        {
            get
            {
                return this._mgrmodel;
            }
            private set
            {
                this._mgrmodel = value;
            }
        }

        public VSeries Series
        {
            get
            {
                return this._series;
            }
            private set
            {
                this._series = value;
            }
        }


        /// <summary>
        /// Deletion events are subscribed here when a model is given, while cover-art events wait
        /// for Loaded. The cover-art viewer is built in code, given imageThumb through AddThumb and
        /// placed as the content of the cover-art tab.
        /// </summary>
        public DlgVSeriesAddEdit(ManagerModel mgrmodel)
        {
            InitializeComponent();

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            this.MgrModel = mgrmodel;
            if (this.MgrModel != null)
            {
                this.MgrModel.OnVSeriesDeleted += MgrModel_OnVSeriesDeleted;
            }

            this.coverArtViewer = new CoverArtViewer();
            this.coverArtViewer.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.coverArtViewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.coverArtViewer.AddThumb(this.imageThumb);
            this.tabCoverArt.Content = this.coverArtViewer;
        }

        /// <summary>
        /// Closes the dialog when the series on show is deleted elsewhere; in add mode Series stays
        /// null until the agent succeeds, so deletions are ignored until then.
        /// </summary>
        private void MgrModel_OnVSeriesDeleted(Guid guid)
        {
            if (this.Series == null)
            {
                return;
            }
            if (this.Series.Guid.Equals(guid))
            {
                this.Close();
            }
            return;
        }


        /// <summary>
        /// Add mode hides the basic and aggregated tabs and disables Expand, since no series exists
        /// yet. OK starts disabled and is enabled by the title TextChanged handlers. The cover-art
        /// callbacks are never hooked in this mode, so the viewer gets no existing image. Returns
        /// the series taken from the agent result when DialogResult is true, otherwise null.
        /// </summary>
        public VSeries ExecuteAdd()
        {
            // Set things up.
            this.Op = Operation.Add;
            this.Title = "Add Video Series";
            this.tabBasic.Visibility = System.Windows.Visibility.Collapsed;
            this.tabAggregated.Visibility = System.Windows.Visibility.Collapsed;
            this.btnOK.Content = "Create";
            this.btnOK.IsEnabled = false;
            this.btnExpand.IsEnabled = false;

            // Do it.
            if (ShowDialog() == true)
            {
                return this.Series;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null without showing anything when series is null; otherwise returns
        /// ShowDialog's result, which is true after a successful update or after Expand. The
        /// cover-art request handlers are attached only on this path.
        /// </summary>
        public bool? ExecuteEdit(VSeries series)
        {
            if (series == null)
            {
                return null;
            }

            // Set things up.
            this.Op = Operation.Edit;
            this.Title = "Edit Video Series";
            this.tabBasic.Visibility = System.Windows.Visibility.Visible;
            this.tabAggregated.Visibility = System.Windows.Visibility.Visible;
            this.coverArtViewer.OnNeedImageFile += new CoverArtViewer.NeedImageFileDelegate(coverArtViewer_OnNeedImageFile);
            this.coverArtViewer.OnNeedImageStream += new CoverArtViewer.NeedImageDelegateStream(coverArtViewer_OnNeedImageStream);

            // Series must be set before Display and before the dialog shows, because the cover-art
            // callbacks read it whenever the viewer asks for an image.
            this.Series = series;

            // Display details.
            Display(this.Series);

            this.btnOK.Content = "Update";
            this.btnOK.IsEnabled = true;
            this.btnExpand.IsEnabled = true;

            // Do it.
            return ShowDialog();
        }

        /// <summary>
        /// Subscribes on Loaded so that cover art arriving in the cache while the dialog is open
        /// refreshes the viewer.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this._handlerCoverArtAvailable = CoverArtCache_OnCoverArtAvailable; // Make instance
            this.MgrModel.OnCoverArtAvailable += this._handlerCoverArtAvailable; // Register
        }

        /// <summary>
        /// Unsubscribes from both manager events and cancels any pending agent, so the closed
        /// window is not left registered with the model.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.MgrModel.OnCoverArtAvailable -= this._handlerCoverArtAvailable; // Unregister
            this.MgrModel.OnVSeriesDeleted -= MgrModel_OnVSeriesDeleted;
            CancelAgent();
        }

        /// <summary>
        /// Every availability event refreshes the viewer; the hash, kind, size and location
        /// arguments are ignored.
        /// </summary>
        private void CoverArtCache_OnCoverArtAvailable(object sender, string md5, MediaKind kind, int height, int width, FileInfo location)
        {
            this.coverArtViewer.Refresh();
        }

        /// <summary>
        /// Leaves both ref arguments untouched when adding, when no series is set, or when the core
        /// finds no file. Otherwise it opens the art file read-only and sets ownsStream to true
        /// along with the stream.
        /// </summary>
        void coverArtViewer_OnNeedImageStream(ref Stream imageStream, ref bool ownsStream)
        {
            // If we're adding there's no image.
            if (Op == Operation.Add)
            {
                return;
            }

            if (Series == null)
            {
                return;
            }

            FileInfo art = ManagerCore.GetInstance().GetVideoCoverArt(this.Series.ArtMD5, 0, 0);
            if (art == null)
            {
                return;
            }

            imageStream = new FileStream(art.FullName, FileMode.Open, FileAccess.Read);
            ownsStream = true;
        }

        /// <summary>
        /// File-based form of the same lookup; imageFile is assigned null when the core has no art
        /// for the hash.
        /// </summary>
        void coverArtViewer_OnNeedImageFile(ref System.IO.FileInfo imageFile)
        {
            // If we're adding there's no image.
            if (Op == Operation.Add)
            {
                return;
            }

            if (Series == null)
            {
                return;
            }

            imageFile = ManagerCore.GetInstance().GetVideoCoverArt(this.Series.ArtMD5, 0, 0);
        }

        /// <summary>
        /// OK is enabled only when both title boxes hold non-whitespace text; for example, display
        /// "The Show" with an empty sort title keeps it disabled.
        /// </summary>
        private void txtTitleDisplay_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.btnOK.IsEnabled = (string.IsNullOrWhiteSpace(this.txtTitleSort.Text) == false && string.IsNullOrWhiteSpace(this.txtTitleDisplay.Text) == false);
        }

        /// <summary>
        /// Fills the sort title from the display title only when it is blank, so a sort title the
        /// user typed is never overwritten. Setting the text raises txtTitleSort_TextChanged, which
        /// re-evaluates OK.
        /// </summary>
        private void txtTitleDisplay_LostFocus(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtTitleSort.Text))
            {
                this.txtTitleSort.Text = TitlingTool.StrU_ForSortingPurposes(this.txtTitleDisplay.Text);
            }
        }

        /// <summary>
        /// Uses the same rule as the display-title handler, so editing either box keeps OK in step.
        /// </summary>
        private void txtTitleSort_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.btnOK.IsEnabled = (string.IsNullOrWhiteSpace(this.txtTitleSort.Text) == false && string.IsNullOrWhiteSpace(this.txtTitleDisplay.Text) == false);
        }

        /// <summary>
        /// Sets Source explicitly, so the binding does not depend on DataContext. A converter is
        /// attached only when one is passed. With BindingMode.Default the target property decides
        /// the direction; CheckBox.IsChecked binds two-way by default, so the AllowDelete and
        /// AllowRefresh boxes write back into the series object.
        /// </summary>
        private Binding MakeBindingToSeries(object target, string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null)
        {
            Binding binding;
            if (converter != null)
            {
                binding = new Binding(path) { Converter = converter, Mode = mode };
            }
            else
            {
                binding = new Binding(path) { Mode = mode };
            }
            binding.Source = target;
            return binding;
        }

        /// <summary>
        /// Does nothing for a null series. The viewer is refreshed only when the core finds art for
        /// the series' hash.
        /// </summary>
        private void Display(VSeries series)
        {
            if (series == null)
            {
                return;
            }

            FileInfo art = ManagerCore.GetInstance().GetVideoCoverArt(series.ArtMD5, 0, 0);
            if (art != null)
            {
                this.coverArtViewer.Refresh();
            }

            // Basic.
            this.txtTitleDisplay.SetBinding(TextBox.TextProperty, MakeBindingToSeries(series, "TitleDisplay", BindingMode.OneWay));
            this.txtTitleSort.SetBinding(TextBox.TextProperty, MakeBindingToSeries(series, "Title", BindingMode.OneWay));
            this.txtDescription.SetBinding(TextBox.TextProperty, MakeBindingToSeries(series, "Description", BindingMode.OneWay));
            this.txtDescriptionSource.SetBinding(TextBox.TextProperty, MakeBindingToSeries(series, "DescriptionSource", BindingMode.OneWay));

            // Extended.
            this.lblGuid.Content = series.Guid.ToString();
            this.lblVDBID.Content = series.VDBID;
            this.lblCreated.Content = series.Created.ToString("yyyy/MM/dd HH:mm:ss");
            // DateTime.MinValue marks a date that was never set and is shown as "Never"; the same
            // test is used for Expires and LastPlayedOn.
            if (series.Edited == System.DateTime.MinValue)
            {
                this.lblEdited.Content = "Never";
            }
            else
            {
                this.lblEdited.Content = series.Edited.ToString("yyyy/MM/dd HH:mm:ss");
            }
            if (series.Expires == System.DateTime.MinValue)
            {
                this.lblExpires.Content = "Never";
            }
            else
            {
                // Expires is shown as a date only, without a time.
                this.lblExpires.Content = series.Expires.ToString("yyyy/MM/dd");
            }
            if (series.Aggregate.LastPlayedOn == System.DateTime.MinValue)
            {
                this.lblLastPlayedOn.Content = "Never";
            }
            else
            {
                this.lblLastPlayedOn.Content = series.Aggregate.LastPlayedOn.ToString("yyyy/MM/dd HH:mm:ss");
            }
            this.cbxVisible.IsChecked = series.Visible;
            this.cbxAllowDelete.SetBinding(CheckBox.IsCheckedProperty, MakeBindingToSeries(series, "AllowDelete"));
            this.cbxAllowRefresh.SetBinding(CheckBox.IsCheckedProperty, MakeBindingToSeries(series, "AllowRefresh"));

            // Aggregated.
            if (series.Aggregate.ProgramCount > 0)
            {
                this.lblAggPrograms.Content = series.Aggregate.ProgramCount.ToString();
            }
            else
            {
                this.lblAggPrograms.Content = "";
            }
            this.lblAggSeason.Content = series.Aggregate.SeasonsAsString;
            if (series.Aggregate.EpisodeCount > 0)
            {
                this.lblAggEpisode.Content = series.Aggregate.EpisodeCount.ToString();
            }
            else
            {
                this.lblAggEpisode.Content = "";
            }
            if (series.Aggregate.StarRatingAverage > 0)
            {
                this.lblAggStarRating.Content = series.Aggregate.StarRatingAverage.ToString();
            }
            else
            {
                this.lblAggStarRating.Content = "";
            }
            this.lblAggReleaseDate.Content = series.Aggregate.ReleaseDate.ToString();
            // The suffix is always appended, so a zero running time shows "0 minutes".
            this.lblAggRunningTime.Content = series.Aggregate.RunningTime.ToString() + " minutes";
            this.lblAggAudienceRating.Content = AudienceRatingHelper.ToPrettyString(series.Aggregate.AudienceRating, series.Aggregate.AudienceRatingUser);
            this.lblAggAspectRatio.Content = AspectRatioHelper.ToLongString(series.Aggregate.VideoAspectRatio);

            // Each list is cleared before it is filled, so calling Display again does not
            // duplicate entries. Values are sorted with the default string comparison, for example
            // genres {"Drama", "Comedy"} become Comedy, Drama. Actors and directors are listed by
            // their Display text.
            this.lstAggCommonCategories.Items.Clear();
            List<string> commoncategories = series.Aggregate.CategoriesCommon.ToList();
            commoncategories.Sort();
            foreach (string category in commoncategories)
            {
                this.lstAggCommonCategories.Items.Add(category);
            }

            this.lstAggCommonGenres.Items.Clear();
            List<string> commongenres = series.Aggregate.GenresCommon.ToList();
            commongenres.Sort();
            foreach (string genre in commongenres)
            {
                this.lstAggCommonGenres.Items.Add(genre);
            }

            this.lstAggCommonActors.Items.Clear();
            List<string> commonactors = series.Aggregate.ActorsCommon.Select(a => a.Display).ToList();
            commonactors.Sort();
            foreach (string actor in commonactors)
            {
                this.lstAggCommonActors.Items.Add(actor);
            }

            this.lstAggCommonDirectors.Items.Clear();
            List<string> commondirectors = series.Aggregate.DirectorsCommon.Select(a => a.Display).ToList();
            commondirectors.Sort();
            foreach (string director in commondirectors)
            {
                this.lstAggCommonDirectors.Items.Add(director);
            }
        }

        /// <summary>
        /// When an agent is pending, it is cancelled and the window is left open; closing is left
        /// to the completion callback, which closes on a cancelled result. With no agent pending,
        /// the window closes at once.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (CancelAgent() == false)
            {
                Close();
            }
        }

        /// <summary>
        /// A new image is copied into a MemoryStream and rewound to position 0, so the agent reads
        /// it from the start. The check-box states are passed through as nullable values.
        /// </summary>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            MemoryStream newArt = null;
            if (this.coverArtViewer.NewImage != null)
            {
                newArt = new MemoryStream();
                this.coverArtViewer.NewImage.CopyTo(newArt);
                newArt.Position = 0;
            }
            StartAgent(newArt, cbxAllowDelete.IsChecked, cbxAllowRefresh.IsChecked, txtTitleSort.Text, txtTitleDisplay.Text, txtDescription.Text, txtDescriptionSource.Text);
        }

        /// <summary>
        /// Returns true when a pending agent was cancelled and cleared, and false when there was
        /// none.
        /// </summary>
        private bool CancelAgent()
        {
            lock (this._agentLocker)
            {
                if (this._agent != null)
                {
                    this._agent.Cancel();
                    this._agent = null;
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Repeats the title checks that gate OK and returns quietly if either title is blank. Any
        /// earlier agent is cancelled, then the cursor, the tabs and OK are locked until the
        /// completion callback or the catch block restores them.
        /// </summary>
        private void StartAgent(Stream artStream, bool? allowDelete, bool? allowRefresh, string titleSort, string titleDisplay, string description, string descriptionSource)
        {
            if (string.IsNullOrWhiteSpace(titleDisplay))
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(titleSort))
            {
                return;
            }

            CancelAgent();

            Mouse.OverrideCursor = Cursors.Wait;
            tabControl1.IsEnabled = false;
            btnOK.IsEnabled = false;

            lock (this._agentLocker)
            {
                try
                {
                    // Created inside the lock, so a concurrent CancelAgent either sees the new
                    // agent or finds none.
                    _agent = _mgrmodel.Core.GetAgent_EditVideo<VSeries>();

                    // On cancellation the dialog closes. On error a message box is shown and the
                    // dialog stays open for another try. On success Series is replaced by the
                    // result when it is a VSeries, the matching add or edit notification is
                    // simulated, and setting DialogResult closes the modal window.
                    _agent.OnComplete += delegate(bool cancelled, Exception error, object result)
                    {
                        Mouse.OverrideCursor = null;
                        tabControl1.IsEnabled = true;
                        btnOK.IsEnabled = true;

                        if (cancelled)
                        {
                            Close(); // We were cancelled so we can exit.
                            return;
                        }
                        if (error != null)
                        {
                            if (Op == Operation.Add)
                            {
                                MessageBox.Show("Unable to add series.\n(" + error.Message + ")", "Video Series Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                MessageBox.Show("Unable to edit series.\n(" + error.Message + ")", "Video Series Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            this.btnOK.IsEnabled = true;
                            return;
                        }

                        // Send a fake SNEBS notification so our local server will know to update.
                        if (result is VSeries)
                        {
                            this.Series = result as VSeries;
                        }
                        if (Op == Operation.Add)
                        {
                            this.MgrModel.Core.SimulateSNEBSEvent_AddSeries(this.Series.Guid);
                        }
                        else
                        {
                            this.MgrModel.Core.SimulateSNEBSEvent_EditSeries(this.Series.Guid);
                        }

                        this.DialogResult = true; // All done.
                    };

                    // Add passes no series list, and edit passes a one-element list holding the
                    // current series' Guid. With Op still None, no agent call is made.
                    if (Op == Operation.Add)
                    {
                        _agent.StartAdd(null, artStream, true, allowDelete, allowRefresh, null, titleSort, titleDisplay, description, descriptionSource);
                    }
                    else if (Op == Operation.Edit)
                    {
                        List<Guid> guids = new List<Guid>();
                        guids.Add(Series.Guid);
                        this._agent.StartEdit(guids, null, artStream, true, allowDelete, allowRefresh, null, titleSort, titleDisplay, description, descriptionSource);
                    }
                }
                catch (Exception ex)
                {
                    _agent = null;
                    Mouse.OverrideCursor = null;
                    tabControl1.IsEnabled = true;
                    btnOK.IsEnabled = true;
                    MessageBox.Show((Op == Operation.Add ? "Unable to add series." : "Unable to edit series.") + "\n(" + ex.Message + ")", "Video Series Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Runs only after the user answers Yes to the warning. The expand agent is kept in a local
        /// variable, not in _agent, so Cancel and Close do not cancel it. DialogResult is set right
        /// after starting, without waiting for the agent to finish.
        /// </summary>
        private void btnExpand_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder text = new StringBuilder();
            text.AppendLine("Expanding a series removes every \"movie\" into a new series of its own.");
            text.AppendLine("This will NOT affect \"TV Episodes\".");
            text.AppendLine("");
            text.AppendLine("This may delete the current series and cannot be undone.");
            text.AppendLine("");
            text.AppendLine("Do you want to \"expand\" this Series?");

            if (MessageBox.Show(text.ToString(), "Video Series Expansion", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            var agent = _mgrmodel.Core.GetAgent_EditVideo<VSeries>();
            agent.StartExpandSeries(Series.Guid, true);
            DialogResult = true; // Done.
        }
    }
}
