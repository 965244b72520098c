/*
 * Dialog that lists the peers found for the license agent service and lets the user open a browser
 * on the selected peer's license agent or media server web page. Execute loads the peers, binds
 * three columns by header text through ListViewTool and blocks in ShowDialog. The context menu
 * handlers then look up the selected peer again through the same client, by its software serial
 * number, once for each service.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using System.Diagnostics;

using System.Collections.ObjectModel;

using EltaTo.DRADEREX.MediaManager.UI.Tools;

using EltaTo.SNEBS;
using EltaTo.SNEBS.DNS;


namespace EltaTo.DRADEREX.MediaManager.UI.Utilities
{
	/// <summary>
	/// Interaction logic for DlgManageComponents.xaml
	/// </summary>
	public partial class DlgManageComponents : Window
	{
		/// <summary>
		/// Set by Execute and used by the context menu handlers, which rely on Execute having run
		/// first.
		/// </summary>
		private SNEBSClient _snebsClient = null;
		public SNEBSClient SnebsClient {
			get { return _snebsClient; }
			private set { _snebsClient = value; }
		}


		/// <summary>
		/// With no client the dialog is not shown and the result field is returned at once;
		/// otherwise it is returned after the modal dialog closes.
		/// </summary>
		public MessageBoxResult Execute( SNEBSClient snebsClient ) {
			if (snebsClient == null) {
				return result;
			}
			this.SnebsClient = snebsClient;
			List<SNEBSPeer> snebsPeers = SnebsClient.FindPeers( SNEBSConstants.SNEBS_SERVICE_ID_LICENSEAGENT );
			foreach (SNEBSPeer peer in snebsPeers) {
				_items.Add( peer );
			}
			this.lvItems.ItemsSource = _items;

			GridView gridView = (GridView)lvItems.View;
			GridViewColumn gvc;

			// Each column is found by its header text and is left unbound if no header matches.
			gvc = ListViewTool.GetColumn( lvItems, "Sw Serial No" );
			if (gvc != null) gvc.DisplayMemberBinding = new Binding( "SwSerialNo" );

			gvc = ListViewTool.GetColumn( lvItems, "Hw Serial No" );
			if (gvc != null) gvc.DisplayMemberBinding = new Binding( "HwSerialNo" );

			gvc = ListViewTool.GetColumn( lvItems, "Nice (Friendly) Name" );
			if (gvc != null) gvc.DisplayMemberBinding = new Binding( "NiceName" );

			ShowDialog();
			return result;
		}
		private ObservableCollection<SNEBSPeer> _items = new ObservableCollection<SNEBSPeer>();
		private MessageBoxResult result;

		public DlgManageComponents() {
			InitializeComponent();
			this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
		}

		private void btnClose_Click( object sender, RoutedEventArgs e ) {
			this.Close();
		}

		private void ContextMenu_Opened( object sender, RoutedEventArgs e ) {
			// Both items start disabled, so they stay off when nothing is selected or a lookup
			// finds no usable peer.
			puLicenseAgent.IsEnabled = false;
			puMediaServer.IsEnabled = false;
			SNEBSPeer lceItem = this.lvItems.SelectedItem as SNEBSPeer;
			if (lceItem == null) {
				return;
			}
			SNEBSPeer licenseAgentPeer = SnebsClient.FindPeer( lceItem.SwSerialNo, SNEBSConstants.SNEBS_SERVICE_ID_LICENSEAGENT );
			SNEBSPeer mediaServerPeer = SnebsClient.FindPeer( lceItem.SwSerialNo, SNEBSConstants.SNEBS_SERVICE_ID_AKEMISERVER );
			// An item is enabled only for a peer that was found and has a positive service port.
			puLicenseAgent.IsEnabled = (licenseAgentPeer != null) && (licenseAgentPeer.SvcPort > 0);
			puMediaServer.IsEnabled = (mediaServerPeer != null) && (mediaServerPeer.SvcPort > 0);
		}

		private void puLicenseAgent_Click( object sender, RoutedEventArgs e ) {
			SNEBSPeer lceItem = this.lvItems.SelectedItem as SNEBSPeer;
			if (lceItem == null) {
				return;
			}
			SNEBSPeer licenseAgentPeer = SnebsClient.FindPeer( lceItem.SwSerialNo, SNEBSConstants.SNEBS_SERVICE_ID_LICENSEAGENT );
			if (licenseAgentPeer == null) {
				return;
			}
			String host = "http://" + licenseAgentPeer.IPAddress + ":" + ( licenseAgentPeer.SvcPort + 1 ).ToString();
			try {
				// Starting a process with a URL opens it in the default browser; any failure to
				// start is reported in a message box.
				Process.Start( host );
			}
			catch {
				MessageBox.Show( "Failed to open web browser to " + host, "Management Error", MessageBoxButton.OK, MessageBoxImage.Hand );
			}
		}

		private void puMediaServer_Click( object sender, RoutedEventArgs e ) {
			SNEBSPeer lceItem = this.lvItems.SelectedItem as SNEBSPeer;
			if (lceItem == null) {
				return;
			}
			SNEBSPeer mediaServerPeer = SnebsClient.FindPeer( lceItem.SwSerialNo, SNEBSConstants.SNEBS_SERVICE_ID_AKEMISERVER );
			if (mediaServerPeer == null) {
				return;
			}
			String host = "http://" + mediaServerPeer.IPAddress + ":" + ( mediaServerPeer.SvcPort + 1 ).ToString();
			try {
				Process.Start( host );
			}
			catch {
				MessageBox.Show( "Failed to open web browser to " + host, "Management Error", MessageBoxButton.OK, MessageBoxImage.Hand );
			}
		}

	}
}
