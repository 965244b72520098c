/*
 * A connection dialog: it fills an editable combo box with server peers found through the shared
 * ManagerCore's SnebsClient, parses the "host[:port]" text, and connects on a BackgroundWorker so
 * the window keeps responding. The inputs and the Connect button are disabled while the attempt
 * runs and re-enabled in the completion handler. That handler closes the dialog with DialogResult
 * true on success, or otherwise shows the error message and leaves the dialog open for another
 * try.
 */
using System.Windows;
using System;
using BackgroundWorker = System.ComponentModel.BackgroundWorker;
using System.ComponentModel;
using EltaTo.DRADEREX.MediaManager.Core;
using System.Collections.Generic;
using EltaTo.SNEBS.DNS;
using System.Linq;
using EltaTo.SNEBS;


namespace EltaTo.DRADEREX.MediaManager.UI.Dialogs
{
	public partial class DlgConnectToServer : Window
	{
		public DlgConnectToServer()
		{
			InitializeComponent();
			WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
		}

		/// <summary>
		/// Activated fires each time the window gains focus, so the list is refreshed often; the
		/// typed text is saved first and put back after the refresh.
		/// </summary>
		private void Window_Activated(object sender, EventArgs e)
		{
			string enteredAddress = txtIPAddress.Text;
			PopulateServerAddresses();
			if (!string.IsNullOrEmpty(enteredAddress))
			{
				txtIPAddress.Text = enteredAddress;
			}
			// Default to first in the list
			else if (txtIPAddress.Items.Count > 0)
			{
				txtIPAddress.Text = txtIPAddress.Items[0].ToString();
			}
		}

		private void PopulateServerAddresses()
		{
			txtIPAddress.Items.Clear();

			ManagerCore managerCore = ManagerCore.GetInstance(null, null);
			List<SNEBSPeer> peers = managerCore.SnebsClient.FindPeers(SNEBSConstants.SNEBS_SERVICE_ID_AKEMISERVER);
			foreach(SNEBSPeer peer in peers)
			{
				// Each entry is "address:port", the same form btnConnect_Click splits on ':'.
				txtIPAddress.Items.Add(peer.IPAddress + ":" + peer.SvcPort.ToString());
			}
		}

		private void txtIPAddress_DropDownOpened(object sender, EventArgs e)
		{
			PopulateServerAddresses();
		}


		/// <summary>
		/// Immutable bundle handed to the worker, so bw_DoWork never reads UI controls from the
		/// background thread.
		/// </summary>
		private class ConnectParameters
		{
			private string _ipAddress;
			public string IPAddress
			{
				get { return _ipAddress; }
				private set { _ipAddress = value; }
			}

			private int _port;
			public int Port
			{
				get { return _port; }
				private set { _port = value; }
			}

			private string _userName;
			public string UserName
			{
				get { return _userName; }
				private set { _userName = value; }
			}

			private string _password;
			public string Password
			{
				get { return _password; }
				private set { _password = value; }
			}

			public ConnectParameters(string ipAddress, int port, string userName, string password)
			{
				IPAddress = ipAddress;
				Port = port;
				UserName = userName;
				Password = password;
			}
		}

		private void btnConnect_Click(object sender, RoutedEventArgs e)
		{
			txtIPAddress.IsEnabled = false;
			txtUserName.IsEnabled = false;
			txtPassword.IsEnabled = false;
			btnConnect.IsEnabled = false;
			BackgroundWorker bw = new BackgroundWorker();
			bw.DoWork += new DoWorkEventHandler(bw_DoWork);
			bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
			string[] parts = txtIPAddress.Text.Split(':');
			string ipAddress = parts[0];
			if (ipAddress.Equals("localhost", StringComparison.OrdinalIgnoreCase))
			{
				ipAddress = "127.0.0.1";
			}
			int port = NetworkConstants.NETPORT_AKEMI_SERVER_WCF;
			// If a port was specified, convert it
			if (parts.Count() > 1)
			{
				int specifiedPort;
				if (int.TryParse(parts[1], out specifiedPort))
				{
					port = specifiedPort;
				}
			}
			// Field values are read here on the UI thread; the worker only sees this copy.
			bw.RunWorkerAsync(new ConnectParameters(ipAddress, port, txtUserName.Text, txtPassword.Text));
		}

		private void bw_DoWork(object sender, DoWorkEventArgs e)
		{
			// Initiate the server connection
			ConnectParameters parameters = (ConnectParameters)e.Argument;
			ManagerCore managerCore = ManagerCore.GetInstance(null, null);
			// An exception thrown by Connect is caught by BackgroundWorker and arrives as e.Error
			// in bw_RunWorkerCompleted.
			managerCore.Connect(parameters.IPAddress, parameters.Port, parameters.UserName, parameters.Password);
		}

		private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Runs back on the UI thread, so controls can be touched directly.
			txtIPAddress.IsEnabled = true;
			txtUserName.IsEnabled = true;
			txtPassword.IsEnabled = true;
			btnConnect.IsEnabled = true;
			if (e.Error == null)
			{
				// Setting DialogResult closes the modally shown dialog.
				DialogResult = true;
			}
			else
			{
				MessageBox.Show("Unable to connect to the server.\n" + e.Error.Message, "Connect Error", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
	}
}
