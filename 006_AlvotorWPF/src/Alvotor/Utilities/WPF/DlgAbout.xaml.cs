/*
 * Shows an About window for the application. The constructor settles the link target and caption.
 * Window_Loaded fills the header labels from AssemblyTool and three list views: platform facts,
 * the assembly's references and the assemblies loaded in the process, each row a two-string array.
 * The copy button reads those labels and rows back into tab-separated text for the clipboard, so
 * it depends on Window_Loaded having run. Clicking the link label opens the target through the
 * shell.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Controls;
using Alvotor.WPF.Clipboard;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Policy;

namespace Alvotor.Utilities.WPF
{
	/// <summary>
	/// Interaction logic for DlgAbout.xaml
	/// </summary>
	public partial class DlgAbout : Window
	{
		#region Private fields
		private AssemblyTool _assemblyTool = null;
		/// <summary>
		/// Both initial values are always replaced in the constructor, whose last fallback sets the
		/// same text.
		/// </summary>
		private string _url = "http://www.alvotor.com";
		private string _urlCaption = "Visit Web Site";
		#endregion

		#region Constructor(s)
		// ------------------------------------------------------------------------------------------

		/// <summary>
		/// Constructor
		/// </summary>
        public DlgAbout(string url = "", string urlCaption = "", string urlLicensee = "", string urlLicenseeCaption = "")
        {
            // Each link setting takes the licensee value first, then the caller's, then a built-in
            // default, and empty strings count as absent. Example: url "a" with urlLicensee "b"
            // keeps "b"; with urlLicensee "" it keeps "a".
            InitializeComponent();

            // URL from licensee
            _url = urlLicensee;
            // Default URL from caller
            if (string.IsNullOrEmpty(_url)) _url = url; 
            // Default URL
            if (string.IsNullOrEmpty(_url)) _url = "http://www.alvotor.com"; 

            // URL caption from licensee
            _urlCaption = urlLicenseeCaption;
            // Default URL caption from caller
            if (string.IsNullOrEmpty(_urlCaption)) _urlCaption = urlCaption; 
            // Default URL caption
            if (string.IsNullOrEmpty(_urlCaption)) _urlCaption = "Visit Web Site"; 

            // Instanciate the assemblyTool
            _assemblyTool = new AssemblyTool(null);
		}
		// ------------------------------------------------------------------------------------------
		#endregion

        #region Control events
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Update header
            lblTitle.Content = _assemblyTool.Title;
            lblProduct.Content = _assemblyTool.Product;
            // The "Version: " prefix stays in the label text, so the clipboard report carries it
            // too.
            lblVersion.Content = "Version: " + _assemblyTool.Version;
            lblCopyright.Content = _assemblyTool.Copyright;

            // Update the data
            reDescription.Text = _assemblyTool.Description;

            // Update link
            lblUrl.Content = _urlCaption;

            // Scratch text, reused for rows that are built from several values.
            string key;

            // System
            lvPlatform.Items.Clear();

            // The list's View must be a GridView declared in the XAML, or this cast throws.
            // Clearing the columns first keeps a second load from adding duplicates.
            GridView gv = (GridView)lvPlatform.View;
            gv.Columns.Clear();
            GridViewColumn gvc = new GridViewColumn();
            gvc.Header = "Attribute";
            gvc.Width = 150;
            // Index bindings read the string array set as each row's Content: [0] is the attribute
            // and [1] the value.
            gvc.DisplayMemberBinding = new Binding("[0]");
            gv.Columns.Add(gvc);

            gvc = new GridViewColumn();
            gvc.Header = "Value";
            gvc.Width = 250;
            gvc.DisplayMemberBinding = new Binding("[1]");
            gv.Columns.Add(gvc);

            ListViewItem item = new System.Windows.Controls.ListViewItem();

            // The PlatformID name plus the OS bitness, e.g. "Win32NT (64-bit)".
            key = Environment.OSVersion.Platform.ToString();
            if (Environment.Is64BitOperatingSystem)
                key += " (64-bit)";
            else
                key += " (32-bit)";
            // Every row's Content is a two-element string array, the shape that both the bindings
            // and the copy button expect.
            item.Content = new string[] { "System", key };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            item.Content = new string[] { "OS Version", Environment.OSVersion.Version.ToString() };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            item.Content = new string[] { "Processors", Environment.ProcessorCount.ToString() };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            // Process bitness is listed apart from OS bitness because a 32-bit process can run on
            // a 64-bit system.
            if (Environment.Is64BitProcess)
                item.Content = new string[] { "Process", "64-bit" };
            else
                item.Content = new string[] { "Process", "32-bit" };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            item.Content = new string[] { "CLR Version", Environment.Version.ToString() };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            item.Content = new string[] { "Domain", Environment.UserDomainName };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            item.Content = new string[] { "Machine", Environment.MachineName };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            // The user name gains "(interactive)" only when the process runs in a user-interactive
            // session, which is not the case for a service, for example.
            key = Environment.UserName;
            if (Environment.UserInteractive)
                key += " (interactive)";
            item.Content = new string[] { "User", key };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            // The full command line as the process received it, arguments included.
            item.Content = new string[] { "Cmd Line", Environment.CommandLine };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            item.Content = new string[] { "Current Directory", Environment.CurrentDirectory };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            item.Content = new string[] { "System Directory", Environment.SystemDirectory.ToString() };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            item.Content = new string[] { "System Page Size", Environment.SystemPageSize.ToString() };
            lvPlatform.Items.Add(item);

            item = new System.Windows.Controls.ListViewItem();
            // The working set as a raw byte count, without grouping.
            item.Content = new string[] { "Working Set", Environment.WorkingSet.ToString() };
            lvPlatform.Items.Add(item);

            // Referenced Assemblies
            lvReferencedAssemblies.Items.Clear();

            gv = (GridView)lvReferencedAssemblies.View;
            gv.Columns.Clear();
            gvc = new GridViewColumn();
            gvc.Header = "Assembly";
            gvc.Width = 300;
            gvc.DisplayMemberBinding = new Binding("[0]");
            gv.Columns.Add(gvc);

            gvc = new GridViewColumn();
            gvc.Header = "Version";
            gvc.Width = 100;
            gvc.DisplayMemberBinding = new Binding("[1]");
            gv.Columns.Add(gvc);
            // These are the assemblies that Asm was built against, whether or not they are loaded.
            List<AssemblyName> referencedAssemblies = new List<AssemblyName>(_assemblyTool.Asm.GetReferencedAssemblies());
            referencedAssemblies.Sort(delegate(AssemblyName x, AssemblyName y)
            {
                // string.CompareTo orders the names by the current culture.
                return x.Name.CompareTo(y.Name);
            });
            foreach (AssemblyName aN in referencedAssemblies)
            {
                item = new System.Windows.Controls.ListViewItem();
                item.Content = new string[] { aN.Name, aN.Version.ToString() };
                lvReferencedAssemblies.Items.Add(item);
            }

            // Used Assemblies
            lvUsedAssemblies.Items.Clear();

            gv = (GridView)lvUsedAssemblies.View;
            gv.Columns.Clear();
            gvc = new GridViewColumn();
            gvc.Header = "Assembly";
            gvc.Width = 300;
            gvc.DisplayMemberBinding = new Binding("[0]");
            gv.Columns.Add(gvc);

            gvc = new GridViewColumn();
            gvc.Header = "Version";
            gvc.Width = 100;
            gvc.DisplayMemberBinding = new Binding("[1]");
            gv.Columns.Add(gvc);
            // A snapshot of every assembly loaded in the current AppDomain when the window loads;
            // assemblies loaded later do not appear.
            List<Assembly> usedAssemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            usedAssemblies.Sort(delegate(Assembly x, Assembly y)
            {
                return x.GetName().Name.CompareTo(y.GetName().Name);
            });
            foreach (Assembly a in usedAssemblies)
            {
                AssemblyName aN = a.GetName();
                item = new System.Windows.Controls.ListViewItem();
                item.Content = new string[] { aN.Name, aN.Version.ToString() };
                lvUsedAssemblies.Items.Add(item);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Process.Start hands the address to the shell, which opens the associated program. Any
        /// failure shows a message box instead of escaping the handler.
        /// </summary>
        private void lblUrl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The constructor's fallbacks leave _url non-empty, so this check does not
                // normally skip.
                if (!string.IsNullOrEmpty(_url))
                    Process.Start(_url);
            }
            catch
            {
                MessageBox.Show("Unable to open web browser to " + _url, 
                    "Web Browser Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnCopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Rebuilds the report from what the controls show rather than from the sources, so it
            // matches the window.
            StringBuilder items = new StringBuilder();

            string CRLF = "\r\n";

            items.Append("About:" + CRLF);
            // Content is read with ToString, so these labels must already have been set by
            // Window_Loaded.
            items.Append(lblTitle.Content.ToString() + CRLF);
            items.Append(lblProduct.Content.ToString() + CRLF);
            items.Append(lblVersion.Content.ToString() + CRLF);
            items.Append(CRLF);
            // Two blank lines end each section of the report.
            items.Append(CRLF);

            // Platform
            items.Append("Platform" + "\r\n");
            items.Append(CRLF);
            foreach (ListViewItem item in lvPlatform.Items)
            {
                // Rows whose Content is not a string array are skipped. Platform rows are written
                // attribute first.
                string[] si = item.Content as string[];
                if (si!=null)
                    items.Append(si[0] + "\t" + si[1] + "\r\n");
            }

            items.Append(CRLF);
            items.Append(CRLF);

            // Referenced Assemblies
            items.Append("Referenced Assemblies" + "\r\n");
            items.Append(CRLF);
            foreach (ListViewItem item in lvReferencedAssemblies.Items)
            {
                string[] si = item.Content as string[];
                // Assembly rows are written version first and then name, the reverse of the column
                // order.
                if (si!=null)
                    items.Append(si[1] + "\t" + si[0] + "\r\n");
            }

            items.Append(CRLF);
            items.Append(CRLF);

            // Used Assemblies
            items.Append("Used Assemblies" + "\r\n");
            items.Append(CRLF);
            foreach (ListViewItem item in lvUsedAssemblies.Items)
            {
                string[] si = item.Content as string[];
                if (si!=null)
                    items.Append(si[1] + "\t" + si[0] + "\r\n");
            }

            items.Append(CRLF);
            items.Append(CRLF);

            // Copy
            SetClipboardHelper helper = new SetClipboardHelper(items.ToString());
            // The helper receives the whole report built above, with CRLF line ends and
            // tab-separated fields.
            helper.Execute();
        }
        #endregion
    }
    // ----------------------------------------------------------------------------------------------
}
