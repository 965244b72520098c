/*
 * Finds a column of a ListView whose view is a GridView by its header text. The header can be a
 * plain string or a GridViewColumnHeader whose Content equals the text. Both overloads scan the
 * columns in order and return the first match, or null when none matches. The second also hands
 * back the header control, turning a matching string header into one first.
 */
using System;
using System.Windows.Controls;


namespace EltaTo.DRADEREX.MediaManager.UI.Tools
{
	public static class ListViewTool
	{
		public static GridViewColumn GetColumn( ListView lv, String content ) {
			if (lv == null) {
				throw new ArgumentNullException( "listview" );
			}
			GridView gridView = lv.View as GridView;
			if (gridView == null) {
				throw new ArgumentException( "Listview view must be a Gridview" );
			}
			GridViewColumnHeader gvcHeader;
			GridViewColumn targetColumn;
			foreach (GridViewColumn col in gridView.Columns) {
				// A string header matches directly here, and this overload leaves it as a string.
				if (content.Equals( col.Header as String )) return col;
				gvcHeader = col.Header as GridViewColumnHeader;
				if (gvcHeader == null) continue;
				if (gvcHeader.Content != null && gvcHeader.Content.Equals( content )) {
					targetColumn = col;
					return targetColumn;
				}
			}
			return null;
		}
		public static GridViewColumn GetColumn( ListView lv, String content, out GridViewColumnHeader header ) {
			if (lv == null) {
				throw new ArgumentNullException( "listview" );
			}
			GridView gridView = lv.View as GridView;
			if (gridView == null) {
				throw new ArgumentException( "Listview view must be a Gridview" );
			}
			header = null;
			GridViewColumnHeader gvcHeader;
			GridViewColumn targetColumn;
			foreach (GridViewColumn col in gridView.Columns) {
				// a plain-text header gets a header control, so that it can be clicked
				if (content.Equals( col.Header as String )) col.Header = new GridViewColumnHeader { Content = content };
				gvcHeader = col.Header as GridViewColumnHeader;
				if (gvcHeader == null) continue;
				// Content is compared with Equals, so only a Content object equal to the text,
				// such as the same string value, matches.
				if (gvcHeader.Content != null && gvcHeader.Content.Equals( content )) {
					header = gvcHeader;
					targetColumn = col;
					return targetColumn;
				}
			}
			return null;
		}
	}
}
