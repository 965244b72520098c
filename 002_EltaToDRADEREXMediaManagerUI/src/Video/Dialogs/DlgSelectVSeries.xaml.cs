/*
 * A modal picker for one video series that returns the chosen series' Guid, or null. After the
 * window loads, the list model fetches all series into the bound list and reports progress and
 * completion through events. The Guid passed to Execute preselects the matching series once
 * fetching completes. OK with a selection, or creating a series through the add dialog, overwrites
 * that Guid and closes with success. The window registers itself with the manager model on
 * construction, and on close it cancels the fetch, unregisters and disposes the model.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgSelectVSeries.xaml
    /// </summary>
    public partial class DlgSelectVSeries: Window
    {
        private DRADEREX.MediaManager.Components.VideoListModel<EltaTo.Media.Video.VSeries> _model;
        public DRADEREX.MediaManager.Components.VideoListModel<EltaTo.Media.Video.VSeries> Model
        {
            get { return _model; }
            private set { _model = value; }
        }

        /// <summary>
        /// Holds the preselection passed in and later the result; Guid.Empty means "none".
        /// </summary>
        private Guid _guid = Guid.Empty;

        public DlgSelectVSeries(DRADEREX.MediaManager.Components.ManagerModel mgrmodel)
        {
            InitializeComponent();
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            this.Model = new DRADEREX.MediaManager.Components.VideoListModel<EltaTo.Media.Video.VSeries>(mgrmodel);
            this.Model.All = true;
            // Paired with RemoveWindow in Window_Closed; the two must stay matched.
            this.Model.MgrModel.AddWindow(this);

            this.Model.OnFetchProgress += new DRADEREX.MediaManager.Components.VideoListModel<EltaTo.Media.Video.VSeries>.FetchProgressDelegate(
                Model_OnFetchProgress);
            this.Model.OnFetchComplete += new DRADEREX.MediaManager.Components.VideoListModel<EltaTo.Media.Video.VSeries>.FetchCompleteDelegate(
                Model_OnFetchComplete);

            this.lstSeries.ItemsSource = this.Model.Items;
            this.lstSeries.DisplayMemberPath = "TitleDisplay";
        }

        public Guid? Execute(Guid guid)
        {
            _guid = guid;
            // Returns null on cancel, and also on success if _guid is still empty.
            if (this.ShowDialog() == true && !_guid.Equals(Guid.Empty))
                return _guid;

            return null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FetchSeries();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The fetch is cancelled before the model is disposed so that no fetch work continues
            // on a disposed model.
            Model.CancelFetch();
            Model.MgrModel.RemoveWindow(this);
            Model.Dispose();
        }

        private void Model_OnFetchProgress(int percent, int count, int total)
        {
            this.pbarProgress.Value = percent;
        }

        private void Model_OnFetchComplete()
        {
            System.Windows.Input.Mouse.OverrideCursor = null;
            this.btnAdd.IsEnabled = true;
            // Restores the cursor and the controls that FetchSeries disabled; OK stays off until
            // something is selected.
            this.btnOK.IsEnabled = this.lstSeries.SelectedIndex > -1;
            this.pbarProgress.Value = 0;
            this.pbarProgress.Visibility = System.Windows.Visibility.Hidden;

            // Preselects the series whose Guid matches. If none matches, the selection stays
            // cleared from FetchSeries.
            if (!_guid.Equals(Guid.Empty))
            {
                foreach (var item in Model.Items)
                    if (item.Guid.Equals(_guid))
                        this.lstSeries.SelectedItem = item;
            }
        }

        private void FetchSeries()
        {
            // The selection is cleared and Add and OK are disabled until Model_OnFetchComplete
            // re-enables them.
            this.lstSeries.SelectedIndex = -1;
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            this.btnAdd.IsEnabled = false;
            this.btnOK.IsEnabled = false;
            this.pbarProgress.Value = 0;
            this.pbarProgress.Visibility = System.Windows.Visibility.Visible;

            Model.FetchItems(null);
        }

        private void lstSeries_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            btnOK.IsEnabled = this.lstSeries.SelectedIndex > -1;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Null means the add dialog produced no series. Otherwise its Guid is returned at
            // once, even though the series is not in the fetched list.
            var series = new DlgVSeriesAddEdit(Model.MgrModel).ExecuteAdd();
            if (series == null)
                return;

            _guid = series.Guid;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var series = this.lstSeries.SelectedItem as EltaTo.Media.Video.VSeries;
            if (series == null)
                return;

            _guid = series.Guid;
            DialogResult = true;
        }
    }
}
