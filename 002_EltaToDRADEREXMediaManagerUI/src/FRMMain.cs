/*
 * Main window of the media manager: it wraps the core in a ManagerModel, then turns the core's
 * connect and disconnect events into enabled or disabled toolbar buttons. Each button's icon
 * follows its own enabled state through an IsEnabledChanged handler, so the connection callbacks
 * only have to set IsEnabled. The Video and Utilities buttons open context menus built in code in
 * the constructor. Their items either open list windows through the model or run dialogs whose
 * non-null result is handed back to the model. Closing the window disposes the core and shuts the
 * application down.
 */
#region *** USING ***

using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Alvotor.Utilities.WPF;

using EltaTo.DRADEREX.ClientTools;
using EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons;
using EltaTo.DRADEREX.MediaManager.Core;
using EltaTo.DRADEREX.MediaManager.Components;
using EltaTo.DRADEREX.MediaManager.Properties;
using EltaTo.DRADEREX.MediaManager.UI.Dialogs;
using EltaTo.DRADEREX.MediaManager.UI.Tools;
using EltaTo.DRADEREX.MediaManager.UI.Utilities;
using EltaTo.DRADEREX.MediaManager.UI.Video;
using EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs;
using EltaTo.Media.Generic;

#endregion

namespace EltaTo.DRADEREX.MediaManager.UI
{
    /// <summary>
    /// Interaction logic for FrmMain.xaml
    /// </summary>
    public partial class FrmMain : Window
    {
        #region *** FIELDS ***

        /// <summary>
        /// Built once in the constructor and reopened below btnVideo on every click. Holds the
        /// series, programs and mediums entries plus the category, genre and participant rename and
        /// delete submenus.
        /// </summary>
        private ContextMenu popupVideo;
        /// <summary>
        /// Built once in the constructor and reopened below btnUtilities on every click.
        /// </summary>
        private ContextMenu popupUtilities;
        private ManagerModel _model;
        
        #endregion

        #region *** VARIABLES ***


        #endregion

        #region *** PROPERTIES ***

        /// <summary>
        /// Assigned only in the constructor. Menu handlers, connection callbacks and Window_Closed
        /// all reach the core through Model.Core.
        /// </summary>
        public ManagerModel Model
        {
            get { return _model; }
            private set { _model = value; }
        }

        #endregion

        #region *** EVENTS ***


        #endregion

        #region *** CONSTRUCTOR ***

        /// <summary>
        /// Sets the starting icons and their enabled-state handlers, builds both popup menus,
        /// subscribes to the core's connection events and collapses three of the toolbar buttons.
        /// </summary>
        public FrmMain()
        {
            InitializeComponent();
            // The core is requested with a common and a user-specific data location, both for
            // DataLocations.MANAGER. It is wrapped in the model before any menu handler or core
            // subscription below refers to Model.
            Model = new ManagerModel(ManagerCore.GetInstance(DataLocations.Common(DataLocations.MANAGER), DataLocations.UserSpecific(DataLocations.MANAGER)));
            // Connect button icons
            btnConnect.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_AGT_WEB));
            // WPF raises IsEnabledChanged only on a change, so the line above must set the
            // starting image. Connect starts with its normal icon while the other buttons start
            // with their _DISABLED icons.
            btnConnect.IsEnabledChanged += (sender, e) =>
            {
                // The handler acts only when the new value is a bool. True selects the normal icon
                // and false selects the _DISABLED one; the same pattern repeats for every toolbar
                // button below.
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool) e.NewValue == true) btnConnect.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_AGT_WEB));
                    else btnConnect.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_AGT_WEB_DISABLED));
                }
            };
            // Video button icons
            btnVideo.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_AKTION_DISABLED));
            // Video starts with the disabled icon, which matches the state core_OnDisconnected
            // gives it; it switches to ICON_256_AKTION once core_OnConnected enables the button.
            btnVideo.IsEnabledChanged += (sender, e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool) e.NewValue == true) btnVideo.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_AKTION));
                    else btnVideo.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_AKTION_DISABLED));
                }
            };
            // Music button icons
            btnAudio.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_KBEMUSEDSRV_DISABLED));
            btnAudio.IsEnabledChanged += (sender, e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool) e.NewValue == true) btnAudio.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_KBEMUSEDSRV));
                    else btnAudio.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_KBEMUSEDSRV_DISABLED));
                }
            };
            // Image button icons
            btnImage.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_LPHOTO_DISABLED));
            btnImage.IsEnabledChanged += (sender, e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool) e.NewValue == true) btnImage.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_LPHOTO));
                    else btnImage.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_LPHOTO_DISABLED));
                }
            };
            // Utilities button icons
            btnUtilities.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_KEDIT_DISABLED));
            btnUtilities.IsEnabledChanged += (sender, e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool) e.NewValue == true) btnUtilities.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_KEDIT));
                    else btnUtilities.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_KEDIT_DISABLED));
                }
            };
            // Settings button icons
            btnSettings.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_SERVICE_MANAGER_DISABLED));
            btnSettings.IsEnabledChanged += (sender, e) =>
            {
                if (e.NewValue != null && e.NewValue is bool)
                {
                    if ((bool) e.NewValue == true) btnSettings.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_SERVICE_MANAGER));
                    else btnSettings.ApplyImageToButton(ResourceTool.GetIcon(IconIDs.ICON_256_SERVICE_MANAGER_DISABLED));
                }
            };

            // Create context menu for Video (popup from toolbar)
            popupVideo = new ContextMenu();
            // Series, Programs and Mediums use named handlers that open list windows through the
            // model. The category, genre and participant submenus use inline lambdas that run a
            // dialog first.
            var puVSeries = new MenuItem();
            puVSeries.Header = "Series...";
            puVSeries.Click += new RoutedEventHandler(puVSeries_Click);
            popupVideo.Items.Add(puVSeries);
            var puVPrograms = new MenuItem();
            puVPrograms.Header = "Programs (episodes)...";
            puVPrograms.Click += new RoutedEventHandler(puVPrograms_Click);
            popupVideo.Items.Add(puVPrograms);
            var puVMediums = new MenuItem();
            puVMediums.Header = "Mediums (discs)...";
            puVMediums.Click += new RoutedEventHandler(puVMediums_Click);
            popupVideo.Items.Add(puVMediums);
            var puVSep1 = new Separator();
            popupVideo.Items.Add(puVSep1);
            var puVCategories = new MenuItem();
            puVCategories.Header = "Categories";
            popupVideo.Items.Add(puVCategories);
            var puVCategoryRename = new MenuItem();
            puVCategoryRename.Header = "Rename...";
            puVCategoryRename.Click += 
                (sender, e) =>
                {
                    // The rename dialog is filled with the model's current categories. A null
                    // result leaves everything unchanged; otherwise the model renames OldName to
                    // NewName.
                    DlgVCategoryRename.Result result = new DlgVCategoryRename { WindowStartupLocation = WindowStartupLocation.CenterScreen }.Execute(Model.VCategories);
                    if (result != null) Model.RenameCategory(result.OldName, result.NewName);
                };
            puVCategories.Items.Add(puVCategoryRename);
            var puVCategoryDelete = new MenuItem();
            puVCategoryDelete.Header = "Delete...";
            puVCategoryDelete.Click +=
                (sender, e) =>
                {
                    // The delete dialog returns the chosen category name as a plain string, and
                    // null means nothing is deleted.
                    string result = new DlgVCategoryDelete { WindowStartupLocation = WindowStartupLocation.CenterScreen }.Execute(Model.VCategories);
                    if (result != null) Model.DeleteCategory(result);
                };
            puVCategories.Items.Add(puVCategoryDelete);
            var puVGenres = new MenuItem();
            puVGenres.Header = "Genres";
            popupVideo.Items.Add(puVGenres);
            var puVGenreRename = new MenuItem();
            puVGenreRename.Header = "Rename...";
            puVGenreRename.Click +=
                (sender, e) =>
                {
                    // Same flow as the category rename, but it draws on Model.VGenres and calls
                    // RenameGenre.
                    DlgVGenreRename.Result result = new DlgVGenreRename { WindowStartupLocation = WindowStartupLocation.CenterScreen }.Execute(Model.VGenres);
                    if (result != null) Model.RenameGenre(result.OldName, result.NewName);
                };
            puVGenres.Items.Add(puVGenreRename);
            var puVGenreDelete = new MenuItem();
            puVGenreDelete.Header = "Delete...";
            puVGenreDelete.Click +=
                (sender, e) =>
                {
                    string result = new DlgVGenreDelete { WindowStartupLocation = WindowStartupLocation.CenterScreen }.Execute(Model.VGenres);
                    if (result != null) Model.DeleteGenre(result);
                };
            puVGenres.Items.Add(puVGenreDelete);
            var puVParticipants = new MenuItem();
            puVParticipants.Header = "Participants";
            popupVideo.Items.Add(puVParticipants);
            var puVParticipantRename = new MenuItem();
            puVParticipantRename.Header = "Rename...";
            puVParticipantRename.Click +=
                (sender, e) =>
                {
                    // Same flow as the category rename, but it draws on Model.VParticipants and
                    // calls RenameParticipant.
                    DlgVParticipantRename.Result result = new DlgVParticipantRename { WindowStartupLocation = WindowStartupLocation.CenterScreen }.Execute(Model.VParticipants);
                    if (result != null) Model.RenameParticipant(result.OldName, result.NewName);
                };
            puVParticipants.Items.Add(puVParticipantRename);
            var puVParticipantDelete = new MenuItem();
            puVParticipantDelete.Header = "Delete...";
            puVParticipantDelete.Click +=
                (sender, e) =>
                {
                    // Unlike the category and genre delete dialogs, this one returns a Participant
                    // object, and only its Name is passed to the model.
                    Participant result = new DlgVParticipantDelete { WindowStartupLocation = WindowStartupLocation.CenterScreen }.Execute(Model.VParticipants);
                    if (result != null) Model.DeleteParticipant(result.Name);
                };
            puVParticipants.Items.Add(puVParticipantDelete);
            // Create context menu for Utilities (popup from toobar)
            popupUtilities = new ContextMenu();
            // Every Utilities entry works against the core's current server address or client, so
            // the entries are usable only after btnUtilities is enabled by a connection.
            var puUStorageReport = new MenuItem();
            puUStorageReport.Header = "Storage Report...";
            puUStorageReport.Click += new RoutedEventHandler(puUStorageReport_Click);
            popupUtilities.Items.Add(puUStorageReport);
            var puUCleanAllStorage = new MenuItem();
            puUCleanAllStorage.Header = "Clean all Storage...";
            puUCleanAllStorage.Click += new RoutedEventHandler(puUCleanAllStorage_Click);
            popupUtilities.Items.Add(puUCleanAllStorage);
            var puUManageComponents = new MenuItem();
            puUManageComponents.Header = "Manage Components...";
            puUManageComponents.Click += new RoutedEventHandler(puUManageComponents_Click);
            popupUtilities.Items.Add(puUManageComponents);
            
            // These two events drive every enabled-state change of the toolbar. Each callback sets
            // all six buttons, so the toolbar never stays half connected.
            Model.Core.OnConnected += core_OnConnected;
            Model.Core.OnDisconnected += core_OnDisconnected;

            // Hide buttons not implemented (yet)
            btnAudio.Visibility = Visibility.Collapsed;
            btnImage.Visibility = Visibility.Collapsed;
            btnSettings.Visibility = Visibility.Collapsed;
        }
        
        #endregion

        #region *** FUNCTIONS ***


        #endregion

        #region *** PRIVATE CALLBACKS ***

        /// <summary>
        /// Queues the update with Dispatcher.BeginInvoke because WPF controls may only be touched
        /// on the thread that owns them. This works whatever thread raises the event, and the
        /// raiser is not blocked.
        /// </summary>
        void core_OnConnected(DRADEREXServerAddress serverAddress)
        {
            // Update UI in UI thread
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) (() =>
            {
                // Connect is disabled while a server address is in use. The other five buttons are
                // enabled, even those collapsed in the constructor, and their icon handlers swap
                // to the normal images.
                btnConnect.IsEnabled = false;
                btnVideo.IsEnabled = true;
                btnAudio.IsEnabled = true;
                btnImage.IsEnabled = true;
                btnUtilities.IsEnabled = true;
                btnSettings.IsEnabled = true;
            }));
        }

        /// <summary>
        /// The exact mirror of core_OnConnected, with the same dispatcher hand-off to the window's
        /// thread.
        /// </summary>
        void core_OnDisconnected()
        {
            // Update UI in UI thread
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action) (() =>
            {
                btnConnect.IsEnabled = true;
                btnVideo.IsEnabled = false;
                btnAudio.IsEnabled = false;
                btnImage.IsEnabled = false;
                btnUtilities.IsEnabled = false;
                btnSettings.IsEnabled = false;
                // Runs last, after the buttons are reset, and asks the model to close the windows
                // it has opened.
                Model.CloseWindows();
            }));
        }

        #endregion

        #region *** PRIVATE EVENT METHODS ***

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The core is disposed before Shutdown, so it is released while the application is
            // still running.
            Model.Core.Dispose();
            App.Current.Shutdown();
        }
        
        private void mnuFile_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // A null ServerAddress is treated as having no connection. Both flags are recomputed
            // each time the File menu opens, so exactly one of Open and Close is enabled.
            mnuFOpen.IsEnabled = (Model.Core.ServerAddress == null);
            mnuFClose.IsEnabled = (Model.Core.ServerAddress != null);
        }

        private void mnuFOpen_Click(object sender, RoutedEventArgs e)
        {
            // The dialog's return value is ignored. The toolbar changes only when the core raises
            // OnConnected.
            new DlgConnectToServer().ShowDialog();
        }

        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            // Does the same as File > Open; the button is enabled only while core_OnDisconnected
            // is the last callback to have run.
            new DlgConnectToServer().ShowDialog();
        }
        
        private void mnuFClose_Click(object sender, RoutedEventArgs e)
        {
            // Only closes the core. Resetting the toolbar and closing model windows happen if and
            // when the core raises OnDisconnected.
            Model.Core.Close();
        }
        
        private void mnuFExit_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
        }

        private void mnuFAbout_Click(object sender, RoutedEventArgs e)
        {
            DlgAbout window = new DlgAbout(Copyright.COMPANY_URL, Copyright.COMPANY_FULL,
                                                 Copyright.LICENSEE_URL, Copyright.LICENSEE_FULL);
            window.Owner = this;
            window.Icon = ResourceTool.GetWindowIcon();
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.ShowDialog();
        }

        private void btnVideo_Click(object sender, RoutedEventArgs e)
        {
            // A ContextMenu normally opens on right-click. Setting PlacementTarget and Bottom,
            // then IsOpen, shows it just below the button on a normal click.
            popupVideo.PlacementTarget = btnVideo;
            popupVideo.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            popupVideo.IsOpen = true;
        }
        
        private void btnUtilities_Click(object sender, RoutedEventArgs e)
        {
            popupUtilities.PlacementTarget = btnUtilities;
            popupUtilities.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            popupUtilities.IsOpen = true;
        }

        private void puVSeries_Click(object sender, RoutedEventArgs e)
        {
            Model.ShowVSeriesListWindow();
        }

        private void puVPrograms_Click(object sender, RoutedEventArgs e)
        {
            // Opens the program list with Guid.Empty and empty strings for all four arguments.
            Model.ShowVProgramListWindow(Guid.Empty, "", Guid.Empty, "");
        }

        private void puVMediums_Click(object sender, RoutedEventArgs e)
        {
            Model.ShowVMediumListWindow();
        }

        private void puUStorageReport_Click(object sender, RoutedEventArgs e)
        {
            DlgStorageReport window = new DlgStorageReport();
            // The report receives the server address from ManagerCore.GetInstance(), called here
            // without the data-location arguments used in the constructor.
            window.Execute(ManagerCore.GetInstance().ServerAddress);
        }

        private void puUCleanAllStorage_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder info = new StringBuilder();
            info.Append("This will search media storage locations and delete temporary files and folders (starting with $$). ");
            // Warns that deletion is permanent before asking for confirmation.
            info.Append("Deleted files cannot be recovered.\r\r");
            info.Append("Do you want to proceed?");
            // Only a Yes answer creates the storage agent for the current server address and
            // starts the clean. Any other answer leaves storage untouched.
            if (MessageBox.Show(info.ToString(), "Clean All Storage Locations", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                EltaTo.DRADEREX.ClientTools.Agent.Storage.StorageAgent storageAgent = new EltaTo.DRADEREX.ClientTools.Agent.Storage.StorageAgent(ManagerCore.GetInstance().ServerAddress);
                storageAgent.CleanAllStorage();
            }
        }
        
        private void puUManageComponents_Click(object sender, RoutedEventArgs e)
        {
            DlgManageComponents window = new DlgManageComponents();
            // Execute is given the SnebsClient taken from ManagerCore.GetInstance(), the same way
            // the storage report gets its server address.
            window.Execute(ManagerCore.GetInstance().SnebsClient);
        }
        
        #endregion
    }
}
