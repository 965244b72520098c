/*
 * A DockPanel overlay that starts hidden and, while shown, disables the panel it covers. Its
 * Visibility property hides the base one, so each set through it also updates
 * TargetPanel.IsEnabled. A vertical opacity mask fades the black background, most opaque in the
 * middle and lighter at the edges.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace EltaTo.DRADEREX.MediaManager.UI.Components
{
	public class WindowShieldPanel : DockPanel
	{
		private Panel _targetPanel;
		public Panel TargetPanel
		{
			get { return _targetPanel; }
			private set { _targetPanel = value; }
		}

		public WindowShieldPanel(Panel targetPanel)
			: base()
		{
			// TargetPanel must be set before Visibility is assigned below, or the initial hide
			// could not re-enable it.
			TargetPanel = targetPanel;

			this.BackgroundColor = Colors.Black;

			GradientStopCollection gradientStopCollection = new GradientStopCollection();
			GradientStop gradientStop;
			// Alpha goes 150, 200, 220, 200, 150 across offsets 0 to 1, so the center is densest
			// and both edges show more of what lies beneath.
			gradientStop = new GradientStop(Color.FromArgb(150, 0x00, 0x00, 0x00), 0.00);
			gradientStopCollection.Add(gradientStop);
			gradientStop = new GradientStop(Color.FromArgb(200, 0x00, 0x00, 0x00), 0.25);
			gradientStopCollection.Add(gradientStop);
			gradientStop = new GradientStop(Color.FromArgb(220, 0x00, 0x00, 0x00), 0.50);
			gradientStopCollection.Add(gradientStop);
			gradientStop = new GradientStop(Color.FromArgb(200, 0x00, 0x00, 0x00), 0.75);
			gradientStopCollection.Add(gradientStop);
			gradientStop = new GradientStop(Color.FromArgb(150, 0x00, 0x00, 0x00), 1.00);
			gradientStopCollection.Add(gradientStop);
			// An angle of 90 degrees runs the gradient from top to bottom.
			LinearGradientBrush linearGradientBrush = new LinearGradientBrush(gradientStopCollection, 90);

			this.OpacityMask = linearGradientBrush;

			
			LastChildFill = true;
			Visibility = Visibility.Hidden;
		}

		public new Brush Background
		{
			get { return base.Background; }
			set { base.Background = value; }
		}

		public Color BackgroundColor
		{
			set { base.Background = new SolidColorBrush(value); }
		}


		/// <summary>
		/// Because this uses 'new', only assignments made through a WindowShieldPanel-typed
		/// reference update TargetPanel; setting Visibility through a UIElement reference skips it.
		/// </summary>
		public new Visibility Visibility
		{
			get { return base.Visibility; }
			set
			{ 
				base.Visibility = value;
				if (TargetPanel != null)
				{
					// Visible disables the target; Hidden or Collapsed enables it.
					TargetPanel.IsEnabled = (base.Visibility == Visibility.Hidden || base.Visibility == Visibility.Collapsed);
				}
			}
		}
	}
}
