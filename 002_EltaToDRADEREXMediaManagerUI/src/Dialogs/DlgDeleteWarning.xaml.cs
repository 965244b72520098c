/*
 * Modal OK/Cancel warning window: Execute sets the title and message, blocks in ShowDialog until
 * the window closes, and returns which button was pressed.
 */
using EltaTo.DRADEREX.ClientTools.Resources;
using EltaTo.DRADEREX.ClientTools.Resources.Graphics.Icons;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;

namespace EltaTo.DRADEREX.MediaManager.UI.Dialogs
{
	public partial class DlgDeleteWarning : Window
	{
		/// <summary>
		/// Stays MessageBoxResult.None if the window is closed without either button; Esc counts as
		/// Cancel through IsCancel.
		/// </summary>
		private MessageBoxResult result;

		public DlgDeleteWarning()
		{
			this.InitializeComponent();
			base.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			this.image1.Source = new BitmapImage(ResourceTool.GetURI(IconIDs.ICON_256_AGT_STOP));
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.result = MessageBoxResult.Cancel;
			this.Close();
		}

		private void btnOK_Click(object sender, RoutedEventArgs e)
		{
			this.result = MessageBoxResult.OK;
			this.Close();
		}

		public MessageBoxResult Execute(string title, string message)
		{
			base.Title = title;
			this.txtMessage.Text = message;
			this.ShowDialog();
			return this.result;
		}
	}
}
