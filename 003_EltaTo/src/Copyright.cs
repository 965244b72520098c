using System.Text;

namespace EltaTo	{
	public static class Copyright {
		/// <summary>
		/// Html uses only the _FULL and _URL fields; the other fields are not read here.
		/// </summary>
		public static readonly string COMPANY_NAME					= "Alvotor";
		public static readonly string COMPANY_TYPE					= "LLC";
		public static readonly string COMPANY_FULL					= "Alvotor, LLC.";
		public static readonly string COMPANY_WEB						= "www.alvotor.example";
		public static readonly string COMPANY_URL						= "http://www.alvotor.example/northwind";

		public static readonly string LICENSEE_NAME					= "Northwind Media";
		public static readonly string LICENSEE_TYPE					= "Inc";
		public static readonly string LICENSEE_FULL					= "Northwind Media, Inc.";
		public static readonly string LICENSEE_WEB					= "www.northwind.example";
		public static readonly string LICENSEE_URL					= "http://www.northwind.example/";


		/// <summary>
		/// A non-empty URL wraps its matching name in a link that opens a new window. The licensee
		/// line, placed after a br tag, appears only when the licensee's full name is non-empty, so
		/// blanking a constant drops its link or its line.
		/// </summary>
		public static string	Html() {
			StringBuilder html = new StringBuilder();

			html.Append( "Copyright &copy;2012 " );
			if( !string.IsNullOrEmpty( COMPANY_URL ) ) {
				html.Append( "<a href=\"" + COMPANY_URL + "\" target=\"_blank\">" );
			}
			html.Append( COMPANY_FULL );
			if( !string.IsNullOrEmpty( COMPANY_URL ) ) {
				html.Append( "</a>" );
			}
			html.Append( " All rights reserved worldwide." );
			
			if( !string.IsNullOrEmpty( LICENSEE_FULL ) ) {
				html.Append( "<br>" );
				html.Append( "Licensed to " );
				if( !string.IsNullOrEmpty( LICENSEE_URL ) ) {
					html.Append( "<a href=\"" + LICENSEE_URL + "\" target=\"_blank\">" );
				}
				html.Append( LICENSEE_FULL );
				if( !string.IsNullOrEmpty( LICENSEE_URL ) ) {
					html.Append( "</a>" );
				}
				html.Append( " Used by permission." );
			}

			return html.ToString();
		}
	}
}
