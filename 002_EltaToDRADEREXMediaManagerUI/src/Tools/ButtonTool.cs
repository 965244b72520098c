/*
 * An extension method that swaps a button's picture. It sets the source of an Image that is the
 * button's content, or of the first Image directly inside a Panel content; otherwise the button is
 * left unchanged.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace EltaTo.DRADEREX.MediaManager.UI.Tools
{
	internal static class ButtonTool
	{
		public static void ApplyImageToButton(this Button button, BitmapImage bitmapImage)
		{
			if (bitmapImage == null)
			{
				return;
			}
			if (button == null)
			{
				return;
			}
			if(button.Content is Image)
			{
				Image image = (Image)button.Content;
				image.Source = bitmapImage;
				return;
			}
			if (button.Content is Panel)
			{
				Panel panel = (Panel)button.Content;
				// Only direct children are searched, and the loop stops at the first Image found.
				foreach (UIElement element in panel.Children)
				{
					if (element is Image)
					{
						Image image = (Image)element;
						image.Source = bitmapImage;
						return;
					}
				}
			}
		}
	}
}
