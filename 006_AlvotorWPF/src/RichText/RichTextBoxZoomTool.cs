/*
 * Zooms the content of a RichTextBox or FlowDocumentScrollViewer by setting one shared
 * ScaleTransform as the LayoutTransform of the ScrollContentPresenter found in the viewer's visual
 * tree. The constructor sets Viewer, which installs the transform right away and again on each
 * Loaded event, since the templated visual tree may not exist yet at construction. Factor writes
 * both scale axes, so content and scroll extents grow or shrink together.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Alvotor.WPF.RichText {
    public class RichTextBoxZoomTool {
        private readonly ScaleTransform _scaler = new ScaleTransform(1, 1);
        private FrameworkElement _viewer;

        public RichTextBoxZoomTool(FrameworkElement scrollViewer) {
            if (scrollViewer == null) throw new ArgumentNullException("scrollViewer");
            if (!(scrollViewer is RichTextBox) &&
                !(scrollViewer is FlowDocumentScrollViewer)) {
                throw new ArgumentException("scrollViewer must be RichTextBox or FlowDocumentScrollViewer", "scrollViewer");
            }
            Viewer=scrollViewer;
        }

        public FrameworkElement Viewer {
            get { return _viewer; }
            private set {
                if (_viewer != null) UninstallScaler(_viewer);
                _viewer = value;
                if (_viewer == null) return;
                InstallScaler(_viewer);
                // The handler reinstalls the scaler whenever the viewer is loaded again, for
                // example after being removed from a window and added back.
                this._viewer.Loaded += (sender, e) => InstallScaler(_viewer);
            }
        }

        public ScaleTransform Scaler {
            get { return _scaler; }
        }

        public double Factor {
            get { return _scaler.ScaleX; }
            set {
                // Factor 1.5 sets ScaleX and ScaleY to 1.5, showing content at 150 percent; the
                // getter reads only ScaleX.
                _scaler.ScaleX = value;
                _scaler.ScaleY = value;
            }
        }

        private void InstallScaler(Visual visualComponent) {
            if (visualComponent == null) return;
            Boolean found = false;
            for (int i = 0; (i < VisualTreeHelper.GetChildrenCount(visualComponent)); i++) {
                Visual child = (Visual)VisualTreeHelper.GetChild(visualComponent, i);
                if (child is ScrollContentPresenter) {
                    ScrollContentPresenter sc = (ScrollContentPresenter)child;
                    sc.LayoutTransform = Scaler;
                    found = true;
                }
                // The search is depth-first. Once a presenter is found at this level, later
                // siblings are still checked but are no longer descended into.
                if (!found) InstallScaler(child);
            }
        }

        public void UninstallScaler(Visual visualComponent) {
            if (visualComponent == null) return;
            Boolean found = false;
            for (int i = 0; (i < VisualTreeHelper.GetChildrenCount(visualComponent)); i++) {
                Visual child = (Visual)VisualTreeHelper.GetChild(visualComponent, i);
                if (child is ScrollContentPresenter) {
                    ScrollContentPresenter sc = (ScrollContentPresenter)child;
                    // Only presenters carrying this tool's own Scaler are reset to
                    // Transform.Identity, so transforms set by other code are left alone.
                    if (sc.LayoutTransform == Scaler) {
                        sc.LayoutTransform = Transform.Identity;
                        found = true;
                    }
                }
                if (!found) UninstallScaler(child);
            }
        }
    }
}
