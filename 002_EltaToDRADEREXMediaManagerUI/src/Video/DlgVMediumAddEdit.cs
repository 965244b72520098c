/*
 * Runs a modal dialog for editing one video medium and listing the programs stored on it. Execute
 * stores the medium and calls Display, which binds the text boxes and check boxes to that object,
 * fills the read-only labels and aggregate lists, and loads the medium's programs into a list
 * model filtered by its guid. Edits reach the medium through the bindings and the combo-box
 * handlers. OK sends the values, plus any new cover art, to an edit agent from the manager core,
 * and the agent's completion callback closes the window or reports the error. The running agent is
 * shared state guarded by _agentLocker, and the model subscriptions made on construction and load
 * are removed when the window closes.
 */
#pragma warning disable 0108 // Warning CS0108: member with new keyword has no previous member to hide.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using EltaTo.Media.Video;
using EltaTo.DRADEREX.ClientTools.Agent.Video.Editor;
using EltaTo.DRADEREX.MediaManager.Core;
using EltaTo.DRADEREX.MediaManager.UI.Components;
using EltaTo.DRADEREX.MediaManager.UI.Dialogs;
using EltaTo.DRADEREX.MediaManager.UI.Tools;

namespace EltaTo.DRADEREX.MediaManager.UI.Video
{
    /// <summary>
    /// Interaction logic for DlgVMediumEdit.xaml
    /// </summary>
    public partial class DlgVMediumAddEdit
    {
        ////////////////////////////////////////////////////////////////
        private EltaTo.DRADEREX.MediaManager.Components.ManagerModel _mgrmodel;
        /// <summary>
        /// Set only by the constructor. The cover-art subscription, the program list model and the
        /// edit agent are all reached through it.
        /// </summary>
        public EltaTo.DRADEREX.MediaManager.Components.ManagerModel MgrModel
        {
            get {
                return _mgrmodel;
            }
            private set {
                _mgrmodel = value;
            }
        }

        /// <summary>
        /// Guards every read and write of _agent in CancelAgent and StartAgent.
        /// </summary>
        private object _agentLocker = new object();

        /// <summary>
        /// The edit agent that is currently running, or null when none is. StartAgent replaces it
        /// and CancelAgent clears it.
        /// </summary>
        private EditVideoAgent<VMedium> _agent;

        /// <summary>
        /// Null until Execute runs. After a successful save it is replaced by the object the agent
        /// returns.
        /// </summary>
        private VMedium _medium;

        /// <summary>
        /// Its Guid is used to match deletion events, to filter the program list and to name the
        /// medium sent to the edit agent.
        /// </summary>
        public VMedium Medium
        {
            get {
                return _medium;
            }

            private set {
                _medium = value;
            }
        }

        /// <summary>
        /// Created anew by every Display call and filtered to the medium's guid. The context-menu
        /// handlers read it.
        /// </summary>
        private EltaTo.DRADEREX.MediaManager.Components.VideoListModel<VProgram> _programModel;

        public EltaTo.DRADEREX.MediaManager.Components.VideoListModel<VProgram> ProgramModel
        {
            get {
                return _programModel;
            }

            private set {
                _programModel = value;
            }
        }

        ////////////////////////////////////////////////////////////////

        private UI.Components.CoverArtViewer coverArtViewer;
        /// <summary>
        /// Kept in a field so the exact delegate added on load is the one removed on close.
        /// </summary>
        private ClientTools.CoverArtCache.CoverArtAvailableDelegate _handlerCoverArtAvailable;

        ////////////////////////////////////////////////////////////////
        // Constructor
        ////////////////////////////////////////////////////////////////
        public DlgVMediumAddEdit(EltaTo.DRADEREX.MediaManager.Components.ManagerModel mgrmodel)
        {
            // Must run first, because the lines below use controls declared in the markup
            // (imageThumb, tabCoverArt, lvPrograms).
            InitializeComponent();

            this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;

            this.MgrModel = mgrmodel;
            if (this.MgrModel != null)
            {
                // Lets the dialog close itself if its medium is deleted elsewhere. Window_Closed
                // removes this subscription.
                this.MgrModel.OnVMediumDeleted += this.MgrModel_OnVMediumDeleted;
            }

            // The viewer is built in code and placed in the cover-art tab. It pulls its image
            // through the two callbacks below, and both leave the image unset while Medium is
            // still null.
            this.coverArtViewer = new UI.Components.CoverArtViewer();
            this.coverArtViewer.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            this.coverArtViewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            this.coverArtViewer.OnNeedImageFile += coverArtViewer_OnNeedImageFile;
            this.coverArtViewer.OnNeedImageStream += coverArtViewer_OnNeedImageStream;
            this.coverArtViewer.AddThumb(this.imageThumb);
            this.tabCoverArt.Content = coverArtViewer;

            /*
             * Associate the ListView with various objects
             */

            var view = (System.Windows.Controls.GridView)this.lvPrograms.View;

            // Columns are looked up by their header text. A header that is not found is skipped,
            // so that column shows no bound value.
            var lc = ListViewTool.GetColumn(this.lvPrograms, "Title (Display)");
            if (lc != null) {
                lc.DisplayMemberBinding = new System.Windows.Data.Binding("TitleDisplay");
            }
            lc = ListViewTool.GetColumn(this.lvPrograms, "Season");
            if (lc != null) {
                lc.DisplayMemberBinding = new System.Windows.Data.Binding("Season");
            }
            lc = ListViewTool.GetColumn(this.lvPrograms, "Episode");
            if (lc != null) {
                lc.DisplayMemberBinding = new System.Windows.Data.Binding("Episode");
            }

        }

        ////////////////////////////////////////////////////////////////
        // Start
        ////////////////////////////////////////////////////////////////
        public bool? Execute(VMedium medium)
        {
            // A null medium returns null without showing the window. This keeps it apart from
            // false or no result (closed without saving) and true (saved).
            if (medium == null)
            {
                return null;
            }

            this.Medium = medium;
            // Display must run before ShowDialog, because ShowDialog blocks until the window
            // closes.
            this.Display(this.Medium);

            return this.ShowDialog();
        }

        ////////////////////////////////////////////////////////////////
        // Window EventHandler
        ////////////////////////////////////////////////////////////////
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Any cover art that arrives while the window is open triggers a viewer refresh.
            this._handlerCoverArtAvailable = new ClientTools.CoverArtCache.CoverArtAvailableDelegate(this.CoverArtCache_OnCoverArtAvailable);
            this.MgrModel.OnCoverArtAvailable += this._handlerCoverArtAvailable;
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            // Detaches both model events and then cancels any running agent, so the model stops
            // calling into a closed window.
            this.MgrModel.OnCoverArtAvailable -= this._handlerCoverArtAvailable;
            this.MgrModel.OnVMediumDeleted -= this.MgrModel_OnVMediumDeleted;
            this.CancelAgent();
        }
        private void MgrModel_OnVMediumDeleted(Guid guid)
        {
            // Deletion events can arrive before Execute has set a medium. They are ignored then.
            if (this.Medium == null) { return; }
            if (this.Medium.Guid.Equals(guid)) {
                // The medium was deleted, so close the dialog.
                this.Close();
            }
        }

        ////////////////////////////////////////////////////////////////
        // CoverArt Helpers
        ////////////////////////////////////////////////////////////////
        private void coverArtViewer_OnNeedImageStream(ref Stream imageStream, ref bool ownsStream)
        {
            // Looks up cover art by the medium's ArtMD5 and opens it read-only. If the core has no
            // file, the stream is left untouched.
            if (this.Medium == null) { return; }

            var core = ManagerCore.GetInstance(null, null);

            FileInfo cafile = core.GetVideoCoverArt(this.Medium.ArtMD5, 0, 0);
            if (cafile == null) { return; }

            imageStream = new FileStream(cafile.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            // Marks the opened stream as owned, which tells the viewer whose job it is to dispose
            // of it.
            ownsStream = true;
        }

        private void coverArtViewer_OnNeedImageFile(ref System.IO.FileInfo imageFile)
        {
            // May set imageFile to null when the core has no cover art for this ArtMD5.
            if (this.Medium == null) { return; }

            var core = ManagerCore.GetInstance(null, null);

            imageFile = core.GetVideoCoverArt(this.Medium.ArtMD5, 0, 0);
        }

        void CoverArtCache_OnCoverArtAvailable(object sender, string md5, EltaTo.Storage.MediaKind kind, int height, int width, System.IO.FileInfo location)
        {
            // The arriving md5 is not compared with the medium's ArtMD5, so art for any item
            // causes a redraw.
            coverArtViewer.Refresh(); // Redisplay because new CoverArt is now available
        }

        ////////////////////////////////////////////////////////////////
        // Editors
        ////////////////////////////////////////////////////////////////
        private void txtTitleDisplay_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // 'Title' required
            this.btnOK.IsEnabled = (!String.IsNullOrWhiteSpace(txtTitleSort.Text) && !string.IsNullOrWhiteSpace(txtTitleDisplay.Text));
        }
        /// <summary>
        /// Fills the sort title from the display title only while the sort title is blank, so a
        /// sort title the user typed is never overwritten.
        /// </summary>
        private void txtTitleDisplay_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // 'Title' required
            if (String.IsNullOrWhiteSpace(this.txtTitleSort.Text)) {
                this.txtTitleSort.Text = TitlingTool.StrU_ForSortingPurposes(txtTitleDisplay.Text);
            }
        }
        /// <summary>
        /// Same rule as the display-title handler: OK is enabled only while both titles contain
        /// non-whitespace text. StartAgent checks again on the medium itself.
        /// </summary>
        private void txtTitleSort_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // 'Title' required
            this.btnOK.IsEnabled = (!String.IsNullOrWhiteSpace(txtTitleSort.Text) && !string.IsNullOrWhiteSpace(txtTitleDisplay.Text));
        }

        /// <summary>
        /// Display sets SelectedIndex in code, so this handler also runs then and writes the mapped
        /// kind back to the medium.
        /// </summary>
        private void lstKind_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.Medium == null) { return; }
            var selector = sender as System.Windows.Controls.ComboBox;
            if (selector == null) { return; }

            // An index outside 0..5, such as -1 when nothing is selected, leaves kind at
            // default(MediumKind), and that value is still written.
            EltaTo.Media.Generic.MediumKind kind = default(EltaTo.Media.Generic.MediumKind);
            // This index order must match Display_SelectMediumKind. For example, BD is index 2 in
            // both.
            switch (selector.SelectedIndex) {
            case 0: kind = EltaTo.Media.Generic.MediumKind.DVD; break;
            case 1: kind = EltaTo.Media.Generic.MediumKind.HDDVD; break;
            case 2: kind = EltaTo.Media.Generic.MediumKind.BD; break;
            case 3: kind = EltaTo.Media.Generic.MediumKind.BD4K; break;
            case 4: kind = EltaTo.Media.Generic.MediumKind.UMD; break;
            case 5: kind = EltaTo.Media.Generic.MediumKind.VHS; break;
            }
            this.Medium.Kind = kind;
        }
        /// <summary>
        /// Index 0 stores a single space, not an empty string. Index -1 leaves DiscSide as it is.
        /// </summary>
        private void lstDiscSide_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (this.Medium == null) { return; }
            var selector = sender as System.Windows.Controls.ComboBox;
            if (selector == null) { return; }

            switch (selector.SelectedIndex) {
            case 0: this.Medium.DiscSide = " "; break;
            case 1: this.Medium.DiscSide = "A"; break;
            case 2: this.Medium.DiscSide = "B"; break;
            }
        }

        ////////////////////////////////////////////////////////////////
        // [Copy GUID on clipboard] button
        ////////////////////////////////////////////////////////////////
        private void btnCopyGUID_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Copies the guid text that Display put in the label.
            System.Windows.Clipboard.SetText(this.lblGuid.Content as string);
        }

        ////////////////////////////////////////////////////////////////
        // ContextMenu Events
        ////////////////////////////////////////////////////////////////
        private void ContextMenu_Opened(object sender, System.Windows.RoutedEventArgs e)
        {
            // Adding a program needs a medium to attach it to, so the item is hidden while the
            // filter is Guid.Empty.
            if (this.ProgramModel.FilterByMedium.Equals(System.Guid.Empty)) {
                this.puAddProgram.Visibility = System.Windows.Visibility.Collapsed;
            }
            else {
                this.puAddProgram.Visibility = System.Windows.Visibility.Visible;
            }

            // Edit and delete act on one program, so they are enabled only when exactly one row is
            // selected.
            this.puEditProgram.IsEnabled = (this.lvPrograms.SelectedItems.Count == 1);
            this.puDeleteProgram.IsEnabled = (this.lvPrograms.SelectedItems.Count == 1);
        }

        private void puAddProgram_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.MgrModel == null) { return; }
            if (this.ProgramModel == null) { return; }
            // At least one program must exist, because the first one supplies the metadata for the
            // new program.
            if (this.ProgramModel.Items.Count <= 0) { return; }

            // We'll take the first item as our metadata template for the next.
            var tmp = this.ProgramModel.Items[0];

            // The next episode number is the highest existing one plus one. For example, episodes
            // 1, 2 and 3.5 give 4.5. If every episode is 0 or below, the result is 1.
            double eps = 0;
            foreach (var i in this.ProgramModel.Items) {
                if (i.Episode > eps) {
                    eps = i.Episode;
                }
            }
            eps += 1;

            var dlg = new DlgVProgramAddEdit(this.MgrModel);
            // The new program is attached to this medium through FilterByMedium. It copies every
            // field from the template except the episode number.
            dlg.ExecuteAdd(this.ProgramModel.FilterByMedium, tmp.ArtMD5,
                           tmp.DiscAspectRatio, tmp.VideoAspectRatio,
                           tmp.AudienceRating, tmp.AudienceRatingUser,
                           tmp.ReleaseDate, tmp.RunningTime, tmp.Season, eps,
                           tmp.Categories, tmp.Genres,
                           tmp.Participants, tmp.Series);
        }

        private void puEditProgram_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.MgrModel == null) { return; }
            if (this.ProgramModel == null) { return; }
            if (this.ProgramModel.Items.Count <= 0) { return; }

            // The selected item must be a VProgram, otherwise nothing happens.
            var item = this.lvPrograms.SelectedItem as VProgram;
            if (item == null) { return; }

            var dlg = new DlgVProgramAddEdit(this.MgrModel);
            dlg.ExecuteEdit(item);
        }

        private void puDeleteProgram_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.MgrModel == null) { return; }
            if (this.ProgramModel == null) { return; }
            if (this.ProgramModel.Items.Count <= 0) { return; }

            var item = this.lvPrograms.SelectedItem as VProgram;
            if (item == null) { return; }

            // The warning text depends on whether this is the only program listed.
            var dlg = new DlgDeleteWarning();

            // Starts as Cancel, so only an explicit OK from the warning leads to a deletion.
            System.Windows.MessageBoxResult result = System.Windows.MessageBoxResult.Cancel;

            // With a single row left, the message warns that the whole medium will be deleted
            // along with the program.
            if (this.lvPrograms.Items.Count == 1) {
                result = dlg.Execute("Delete Video Program & Medium", "Deleting \"" + item.TitleDisplay + "\" from this medium will result in the deletion of the entire medium.\n\nThis cannot be undone.");
            }
            else {
                result = dlg.Execute("Delete Video Program", "You are about to delete \"" + item.TitleDisplay + "\".\n\nThis cannot be undone.");
            }
            if (result == System.Windows.MessageBoxResult.OK) {
                // Deletes by guid through the list model after the user confirms.
                this.ProgramModel.DeleteItem(item.Guid);
            }

        }

        ////////////////////////////////////////////////////////////////
        // Helpers
        ////////////////////////////////////////////////////////////////
        private void Display_SelectMediumKind(System.Windows.Controls.ComboBox cbx, EltaTo.Media.Generic.MediumKind kind)
        {
            // Inverse of the lstKind mapping. A kind that is not listed leaves the selection
            // unchanged.
            if (cbx == null) { return; }

            switch (kind) {
            case EltaTo.Media.Generic.MediumKind.DVD: cbx.SelectedIndex = 0; break;
            case EltaTo.Media.Generic.MediumKind.HDDVD: cbx.SelectedIndex = 1; break;
            case EltaTo.Media.Generic.MediumKind.BD: cbx.SelectedIndex = 2; break;
            case EltaTo.Media.Generic.MediumKind.BD4K: cbx.SelectedIndex = 3; break;
            case EltaTo.Media.Generic.MediumKind.UMD: cbx.SelectedIndex = 4; break;
            case EltaTo.Media.Generic.MediumKind.VHS: cbx.SelectedIndex = 5; break;
            }
        }
        private void Display_SelectDiscSide(System.Windows.Controls.ComboBox cbx, string side)
        {
            if (cbx == null) { return; }

            // Comparison ignores case, so "a" selects index 1. Any other value, including a blank,
            // selects index 0.
            if (side.Equals("A", StringComparison.OrdinalIgnoreCase)) {
                
                cbx.SelectedIndex = 1;
            }
            else if(side.Equals("B", StringComparison.OrdinalIgnoreCase)) {
                
                cbx.SelectedIndex = 2;
            }
            else {
                
                cbx.SelectedIndex = 0;
                
            }

        }

        /// <summary>
        /// Mode and converter are applied only when a converter is given. Without one, the binding
        /// keeps its default mode even if a mode is passed. The explicit Source means no
        /// DataContext is needed.
        /// </summary>
        private System.Windows.Data.Binding MakeBindingTo(object target, string path,
            System.Windows.Data.BindingMode mode = System.Windows.Data.BindingMode.Default,
            System.Windows.Data.IValueConverter converter = null)
        {
            System.Windows.Data.Binding binding;
            if (converter != null) {
                binding = new System.Windows.Data.Binding(path) {
                    Converter = converter,
                    Mode = mode
                };
            }
            else {
                binding = new System.Windows.Data.Binding(path);
            }
            binding.Source = target;
            return binding;
        }
        private void Display(VMedium medium)
        {
            // The core lookup here only decides whether the viewer should refresh now.
            if (medium == null) { return; }

            var core = ManagerCore.GetInstance(null, null);

            FileInfo cafile = core.GetVideoCoverArt(medium.ArtMD5, 0, 0);
            if (cafile != null) {
                this.coverArtViewer.Refresh(); // Redisplay because the CoverArt for this item is now available
            }

            // TextBox.Text binds two-way by default in WPF, so typed text is written back into the
            // medium. StartAgent later reads it from there.
            txtTitleDisplay.SetBinding(System.Windows.Controls.TextBox.TextProperty, this.MakeBindingTo(medium, "TitleDisplay"));
            txtTitleSort.SetBinding(System.Windows.Controls.TextBox.TextProperty, this.MakeBindingTo(medium, "Title"));
            txtRegionIDs.SetBinding(System.Windows.Controls.TextBox.TextProperty, this.MakeBindingTo(medium, "RegionIDs"));
            // The combo boxes are set through the helpers rather than bound, and their
            // SelectionChanged handlers write the changes back.
            this.Display_SelectMediumKind(lstKind, medium.Kind);

            txtDiscNumber.SetBinding(System.Windows.Controls.TextBox.TextProperty, this.MakeBindingTo(medium, "DiscNumber"));
            this.Display_SelectDiscSide(lstDiscSide, medium.DiscSide);
            txtDiscCount.SetBinding(System.Windows.Controls.TextBox.TextProperty, this.MakeBindingTo(medium, "DiscCount"));


            // These labels are filled once and are not bound, so they do not follow later changes
            // to the medium.
            lblGuid.Content = medium.Guid.ToString();
            lblVDBID.Content = medium.VDBID;

            lblCreated.Content = medium.Created.ToString("yyyy/MM/dd HH:mm:ss");

            // DateTime.MinValue is treated as "never set".
            if (medium.Edited == DateTime.MinValue) {
                lblEdited.Content = "Never";
            }
            else {
                lblEdited.Content = medium.Edited.ToString("yyyy/MM/dd HH:mm:ss");
            }

            if (medium.Expires == DateTime.MinValue) {
                lblExpires.Content = "Never";
            }
            else {
                lblExpires.Content = medium.Expires.ToString("yyyy/MM/dd");
            }
            if (medium.Aggregate.LastPlayedOn == DateTime.MinValue) {
                lblLastPlayedOn.Content = "Never";
            }
            else {
                lblLastPlayedOn.Content = medium.Aggregate.LastPlayedOn.ToString("yyyy/MM/dd HH:mm:ss");
            }

            // Assigned directly, not bound, so toggling this box does not change medium.Visible.
            this.cbxVisible.IsChecked = medium.Visible;
            this.cbxAllowDelete.SetBinding(System.Windows.Controls.CheckBox.IsCheckedProperty, this.MakeBindingTo(medium, "AllowDelete"));
            this.cbxAllowRefresh.SetBinding(System.Windows.Controls.CheckBox.IsCheckedProperty, this.MakeBindingTo(medium, "AllowRefresh"));



            /*
             * Aggregated Info
             */
            if (medium.Aggregate.ProgramCount > 0) {
                // A count of zero is shown as a blank label rather than "0".
                lblAggPrograms.Content = medium.Aggregate.ProgramCount.ToString();
            }
            else {
                lblAggPrograms.Content = "";
            }
            lblAggSeason.Content = medium.Aggregate.SeasonsAsString;
            if (medium.Aggregate.EpisodeCount > 0) {
                lblAggEpisode.Content = medium.Aggregate.EpisodeCount.ToString();
            }
            else {
                lblAggEpisode.Content = "";
            }
            if (medium.Aggregate.StarRatingAverage > 0.00) {
                lblAggStarRating.Content = medium.Aggregate.StarRatingAverage.ToString();
            }
            else {
                lblAggStarRating.Content = "";
            }
            lblAggReleaseDate.Content = medium.Aggregate.ReleaseDate.ToString();
            lblAggRunningTime.Content = medium.Aggregate.RunningTime + " minutes";
            lblAggAudienceRating.Content = EltaTo.Media.Generic.AudienceRatingHelper.ToPrettyString(medium.Aggregate.AudienceRating, medium.Aggregate.AudienceRatingUser);
            lblAggAspectRatio.Content = EltaTo.Media.Generic.AspectRatioHelper.ToLongString(medium.Aggregate.VideoAspectRatio);

            // Common Categories
            lstAggCommonCategories.Items.Clear();
            // ToList creates a copy, so sorting for display leaves the aggregate's own collection
            // unchanged.
            List<string> items = medium.Aggregate.CategoriesCommon.ToList();
            items.Sort();
            foreach (var cat in items) {
                lstAggCommonCategories.Items.Add(cat);
            }

            // Common Genres
            lstAggCommonGenres.Items.Clear();
            items = medium.Aggregate.GenresCommon.ToList();
            items.Sort();
            foreach (var gen in items) {
                lstAggCommonGenres.Items.Add(gen);
            }

            // Common Actors
            lstAggCommonActors.Items.Clear();
            // Actors and directors are shown and sorted by their Display text.
            items = medium.Aggregate.ActorsCommon.Select(a => a.Display).ToList();
            items.Sort();
            foreach (var act in items) {
                lstAggCommonActors.Items.Add(act);
            }

            // Common Directors
            lstAggCommonDirectors.Items.Clear();
            items = medium.Aggregate.DirectorsCommon.Select(a => a.Display).ToList();
            items.Sort();
            foreach (var dir in items) {
                lstAggCommonDirectors.Items.Add(dir);
            }


            /*
             * Programs
             */
            this.ProgramModel = new EltaTo.DRADEREX.MediaManager.Components.VideoListModel<VProgram>(this.MgrModel);
            // The filter is set before FetchItems so that only programs belonging to this medium
            // are requested. The list view reads the same Items collection that FetchItems fills.
            this.ProgramModel.FilterByMedium = this.Medium.Guid;
            this.lvPrograms.ItemsSource = this.ProgramModel.Items;
            this.ProgramModel.FetchItems(null);
        }

        ////////////////////////////////////////////////////////////////
        // [Cancel] and [OK] buttons sections
        ////////////////////////////////////////////////////////////////
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // If an agent is running, the first press only cancels it. Closing is then left to the
            // agent's completion callback, which closes the window on cancellation. With no agent
            // running, the window closes at once.
            if (CancelAgent() == false)
            {
                this.Close();
            }
        }
        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            MemoryStream artStream = null;
            // A new image is copied into memory and rewound to position 0 so the agent reads it
            // from the start. With no new image, artStream stays null.
            if (this.coverArtViewer.NewImage != null)
            {
                artStream = new System.IO.MemoryStream();
                this.coverArtViewer.NewImage.CopyTo(artStream);
                artStream.Position = 0;
            }

            this.StartAgent(artStream, this.Medium);
        }

        // Returns true if we Cancelled an operation.
        private bool CancelAgent()
        {
            // Returns true only when an agent was running. That agent is cancelled and the field
            // is cleared.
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
        private void StartAgent(Stream artStream, VMedium medium)
        {
            // Checks the titles again on the medium object, since the bindings write user edits
            // there. On a blank title it returns without any message or UI change.
            if (medium == null) { return; }

            if (String.IsNullOrWhiteSpace(medium.Title))
            {
                // Title is required!
                return;
            }
            if (String.IsNullOrWhiteSpace(medium.TitleDisplay))
            {
                // Title Display is required!
                return;
            }

            // Any earlier agent is cancelled first. The UI is then locked with a wait cursor until
            // the completion callback or the catch block below unlocks it.
            this.CancelAgent();
            Mouse.OverrideCursor = Cursors.Wait;
            tabControl1.IsEnabled = false;
            btnOK.IsEnabled = false;

            lock (this._agentLocker)
            {
                try
                {
                    this._agent = _mgrmodel.Core.GetAgent_EditVideo<VMedium>();
                    // Unlocks the UI, then branches. On cancellation it closes. On error it
                    // reports and keeps the window open for another try. On success it keeps the
                    // returned medium, broadcasts the edit, and sets DialogResult to true, which
                    // closes the window and makes Execute return true.
                    this._agent.OnComplete += delegate(bool cancelled, Exception error, object result) {
                        Mouse.OverrideCursor = null;
                        tabControl1.IsEnabled = true;
                        btnOK.IsEnabled = true;
                        if (cancelled) {
                            this.Close();
                        }
                        else if (error != null) {
                            System.Windows.MessageBox.Show("Unable to edit medium.\n(" + error.Message + ")", "Video Medium Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            btnOK.IsEnabled = true;
                        }
                        else {
                            // Save as our returned medium
                            if (result is VMedium) { this.Medium = result as VMedium; }

                            // Let all know that a medium has been edited...
                            this.MgrModel.Core.SimulateSNEBSEvent_EditMedium(this.Medium.Guid);

                            // Success, close the dialog.
                            this.DialogResult = true;
                        }
                    };
                    // StartEdit takes a list of medium guids, so the single medium being edited is
                    // wrapped in one.
                    var lmedium = new System.Collections.Generic.List<System.Guid>();
                    lmedium.Add(this.Medium.Guid);
                    this._agent.StartEdit(lmedium, null, // Medium Edit
                                          artStream, true, medium.AllowDelete, medium.AllowRefresh, null, // Item Edit
                                          medium.Title, medium.TitleDisplay, medium.Kind, medium.RegionIDs, medium.DiscNumber, medium.DiscSide, medium.DiscCount); // Operations
                }
                catch (Exception ex)
                {
                    // If getting or starting the agent throws, the field is cleared, the UI is
                    // unlocked and the error is shown, and the window stays open.
                    this._agent = null;
                    Mouse.OverrideCursor = null;
                    tabControl1.IsEnabled = true;
                    btnOK.IsEnabled = true;
                    System.Windows.MessageBox.Show("Unable to edit medium.\n(" + ex.Message + ")", "Video Medium Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }

        private void btnRefreshFromInternet_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Medium == null) { return; }

            // Because cbxAllowRefresh is bound to AllowRefresh, unchecking it in this dialog
            // blocks the refresh at once, even before the edit is saved.
            if (!this.Medium.AllowRefresh)
            {
                System.Windows.MessageBox.Show("This video medium does not permit refreshing from the Internet.\rThis can be changed by editing the basic settings of the item.", "Refresh Blocked", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            try
            {
                // Asks the credential agent to refresh the medium by guid. The window then closes
                // without going through StartAgent, so edits made here are not sent to the edit
                // agent.
                var agentCred = EltaTo.DRADEREX.MediaManager.Core.ManagerCore.GetInstance(null, null).GetAgent_IwsCredential();
                agentCred.RefreshMedium(this.Medium.Guid);
                System.Windows.MessageBox.Show("Medium (disc) refresh has been requested.", "Internet Refresh", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                this.Close();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Medium (disc) refresh could not be requested at this time.\rError: " + ex.Message, "Internet Refresh", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }
    }
}
