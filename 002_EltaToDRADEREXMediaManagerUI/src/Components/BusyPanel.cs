/*
 * A dark overlay panel that is hidden when created and shows a centred white status line. Callers
 * show it by setting Visibility and change the text through Status.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;

namespace EltaTo.DRADEREX.MediaManager.UI.Components
{
    public class BusyPanel : DockPanel
    {
        private TextBlock txtStatus = new TextBlock();

        public BusyPanel()
        {
            this.Background = new SolidColorBrush(Colors.Black);

            GradientStopCollection gradientStops = new GradientStopCollection();
            // Only the alpha channel of the mask matters. Stops at 0, 0.25, 0.5, 0.75 and 1 give
            // alphas of 150, 200, 220, 200 and 150.
            GradientStop gs = new GradientStop(Color.FromArgb(150, 0, 0, 0), 0);
            gradientStops.Add(gs);
            gs = new GradientStop(Color.FromArgb(200, 0, 0, 0), 0.25);
            gradientStops.Add(gs);
            gs = new GradientStop(Color.FromArgb(220, 0, 0, 0), 0.5);
            gradientStops.Add(gs);
            gs = new GradientStop(Color.FromArgb(200, 0, 0, 0), 0.75);
            gradientStops.Add(gs);
            gs = new GradientStop(Color.FromArgb(150, 0, 0, 0), 1);
            gradientStops.Add(gs);

            // An angle of 90 degrees runs the gradient vertically, so the panel is most opaque at
            // mid-height and fainter at the top and bottom.
            LinearGradientBrush myLinearGradientBrush =
               new LinearGradientBrush(gradientStops, 90);
            this.OpacityMask = myLinearGradientBrush;


            this.LastChildFill = true;
            this.Visibility = Visibility.Hidden;

            this.txtStatus.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            this.txtStatus.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            this.txtStatus.Foreground = new SolidColorBrush(Colors.White);
            // The text is docked to the bottom, but as the last child with LastChildFill true it
            // fills the panel. Its centre alignment then places the text in the middle.
            DockPanel.SetDock(this.txtStatus, Dock.Bottom);
            this.Children.Add(this.txtStatus);
            
        }

        /// <summary>
        /// This property hides the base one only for references typed as BusyPanel; both paths read
        /// and write the same base value.
        /// </summary>
        public new Visibility Visibility
        {
            get { return base.Visibility; }
            set { base.Visibility = value; }

        }

        public string Status
        {
            get { return this.txtStatus.Text; }
            set { this.txtStatus.Text = value; }
        }
    }
}
