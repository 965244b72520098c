/*
 * Dialog that shows a storage report for one server. Execute binds each list column by header
 * text, several of them through converters, then asks a StorageAgent for the report and blocks in
 * ShowDialog. Whenever the agent raises its report event, the handler fills the list, the summary
 * line and the license limit note. The list's ItemsSource is the _items collection, so refilling
 * it updates the view in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;


using System.Collections.ObjectModel;

using EltaTo.DRADEREX.MediaManager.UI.Tools;

using EltaTo.DRADEREX.ClientTools;
using EltaTo.DRADEREX.ClientTools.Service;
using EltaTo.DRADEREX.ClientTools.Agent.Storage;

using EltaTo.Storage;


namespace EltaTo.DRADEREX.MediaManager.UI.Utilities
{
	/// <summary>
	/// Interaction logic for DlgStorageReport.xaml
	/// </summary>
	public partial class DlgStorageReport : Window
	{
		private DRADEREXServerAddress _serverAddress = null;
		public DRADEREXServerAddress ServerAddress {
			get { return _serverAddress; }
			private set { _serverAddress = value; }
		}


		/// <summary>
		/// With no server address the dialog is not shown and the result field is returned as it
		/// stands.
		/// </summary>
		public MessageBoxResult Execute( DRADEREXServerAddress serverAddress ) {
			if (serverAddress == null) {
				return result;
			}
			this.ServerAddress = serverAddress;
			this.lvItems.ItemsSource = _items;

			GridView gridView = (GridView)lvItems.View;
			GridViewColumn gvc;

			gvc = ListViewTool.GetColumn( lvItems, "Guid" );
			if (gvc != null) gvc.DisplayMemberBinding = new Binding( "Guid" );

			gvc = ListViewTool.GetColumn( lvItems, "Location" );
			if (gvc != null) gvc.DisplayMemberBinding = new Binding( "Root" );

			gvc = ListViewTool.GetColumn( lvItems, "Enabled" );
			if (gvc != null) {
				// The Enabled and Removable booleans are shown as text through the same converter
				// type.
				Binding binding = new Binding( "Enabled" );
				binding.Converter = new ValueConverters.BoolToStringConverter();
				gvc.DisplayMemberBinding = binding;
			}

			gvc = ListViewTool.GetColumn( lvItems, "Removable" );
			if (gvc != null) {
				Binding binding = new Binding( "Removable" );
				binding.Converter = new ValueConverters.BoolToStringConverter();
				gvc.DisplayMemberBinding = binding;
			}

			gvc = ListViewTool.GetColumn( lvItems, "Kind" );
			if (gvc != null) gvc.DisplayMemberBinding = new Binding( "Kind" );

			gvc = ListViewTool.GetColumn( lvItems, "Write" );
			// These three bindings must stay in this order, because the write converter reads the
			// audio, image and video flags by position.
			MultiBinding b = new MultiBinding();
			b.Converter = new ValueConverters.StorageLocationWriteMergeConverter();
			b.Bindings.Add( new Binding( "WriteAudio" ) );
			b.Bindings.Add( new Binding( "WriteImage" ) );
			b.Bindings.Add( new Binding( "WriteVideo" ) );
			if (gvc != null) gvc.DisplayMemberBinding = b;

			gvc = ListViewTool.GetColumn( lvItems, "Available" );
			b = new MultiBinding();
			ValueConverters.StorageLocationAvailableMergeConverter sam = new ValueConverters.StorageLocationAvailableMergeConverter();
			// Decimal units are used for free space, so 2,500,000,000 bytes shows as 2.500 GB
			// rather than 2.328 GB.
			sam.Accurate = false;
			b.Converter = sam;
			// The available converter reads the online flag first and the byte count second.
			b.Bindings.Add( new Binding( "Online" ) );
			b.Bindings.Add( new Binding( "BytesAvailable" ) );
			if (gvc != null) gvc.DisplayMemberBinding = b;

			gvc = ListViewTool.GetColumn( lvItems, "Status" );
			b = new MultiBinding();
			b.Converter = new ValueConverters.StorageLocationOnlineMergeConverter();
			b.Bindings.Add( new Binding( "Online" ) );
			b.Bindings.Add( new Binding( "LastKnownError" ) );
			if (gvc != null) gvc.DisplayMemberBinding = b;

			gvc = ListViewTool.GetColumn( lvItems, "Description" );
			if (gvc != null) gvc.DisplayMemberBinding = new Binding( "Description" );

			// The handler is attached before FetchReport, so a report raised during the fetch is
			// not missed.
			StorageAgent storageAgent = new StorageAgent( serverAddress );
			storageAgent.OnReportAvailable += new StorageAgent.ReportAvailableDelegate( agent_OnReportAvailable );
			storageAgent.FetchReport();

			ShowDialog();
			return result;
		}

		private void agent_OnReportAvailable( object sender, StorageLocationReport report ) {
			this.txtbSummary.Text = "Summary: " + report.DescribeVideo( false );
			// The list is cleared first, so each report replaces the entries rather than adding to
			// them.
			_items.Clear();
			foreach (StorageLocationReportEntry report_entry in report.Entries) {
				_items.Add( report_entry );
			}
			if (report.LicensedStorageExceeded) {
				txtbLimitExceeded.Visibility = Visibility.Visible;
				txtbLimitExceeded.Text = "Storage use has exceeded the license.";
				txtbLimitExceeded.Foreground = new SolidColorBrush( Colors.Red );
			}
			else {
				// Within the license the note is hidden, though its text and colour are still
				// reset.
				txtbLimitExceeded.Visibility = Visibility.Hidden;
				txtbLimitExceeded.Text = "Storage use within license.";
				txtbLimitExceeded.Foreground = new SolidColorBrush( Colors.Black );
			}
		}
		private ObservableCollection<StorageLocationReportEntry> _items = new ObservableCollection<StorageLocationReportEntry>();
		private MessageBoxResult result;

		public DlgStorageReport() {
			InitializeComponent();
			this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
		}

		private void btnClose_Click( object sender, RoutedEventArgs e ) {
			this.Close();
		}
	}
}
