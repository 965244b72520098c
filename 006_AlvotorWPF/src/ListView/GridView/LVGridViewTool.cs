/*
 * Estimates how many rows fit in the visible area of a ListView by taking its height without
 * margins and padding, subtracting the column header and any horizontal scrollbar, and dividing by
 * the first row's height. When the first row's container or the header object can't be obtained,
 * it falls back to default heights, and it returns at least 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Alvotor.WPF.ListView.GridView
{
    /// <summary>
    /// GridView dependent methods and functions.
    /// </summary>
    public static class LVGridViewTool
    {
        /// <summary>
        /// Determines the number of visible entries.
        /// </summary>
        /// <param name="lv">The ListView host.</param>
        public static int VisibleEntryCount(System.Windows.Controls.ListView lv)
        {
            if (lv == null) throw new ArgumentNullException("lv");

            double height = lv.ActualHeight - lv.Margin.Top - lv.Margin.Bottom - lv.Padding.Top - lv.Padding.Bottom;
            // With no container for index 0, the row height equals the whole height, so the result
            // comes out at most 1.
            double itemHeight = height;
            var listViewItem = lv.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
            if (listViewItem != null)
            {
                itemHeight = listViewItem.ActualHeight + listViewItem.Margin.Top + listViewItem.Margin.Bottom;
            }
            double scrollHeight = 0;
            var sv = VisualChildTool.FindVisualChild<ScrollViewer>(lv);
            if (sv != null && sv.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
            {
                scrollHeight = SystemParameters.ScrollHeight;
            }
            // Used when the first column header isn't a GridViewColumnHeader object.
            double headerHeight = 16;
            var gridView = lv.View as System.Windows.Controls.GridView;
            if (gridView != null && gridView.Columns.Count > 0)
            {
                var gridViewColumnHeader = gridView.Columns[0].Header as GridViewColumnHeader;
                if (gridViewColumnHeader != null)
                    headerHeight = gridViewColumnHeader.ActualHeight + gridViewColumnHeader.Margin.Top + gridViewColumnHeader.Margin.Bottom;
            }
            int result;
            try
            {
                // Example: height 200, header 20, no scrollbar, row 18 gives 180/18 = 10; the cast
                // drops any partial row.
                result = (int)((height - headerHeight - scrollHeight) / itemHeight);
                if (result < 1) return 1;
            }
            catch
            {
                result = 1;
            }
            return result;
        }
    }
}
