using System.Windows;
using System.Windows.Media;

namespace Alvotor.WPF
{
    public static class VisualChildTool
    {
        /// <summary>
        /// Returns the first visual descendant of the given type (depth first), or null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = (child as T) ?? FindVisualChild<T>(child);
                if (found != null) return found;
            }
            return null;
        }
    }
}
