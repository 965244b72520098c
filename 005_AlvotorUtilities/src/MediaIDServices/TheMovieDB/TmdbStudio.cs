/*
 * Turns a studios XML element into a list of studio records. ReadStudios picks each child studio
 * element in the parent's own namespace and hands it to ReadStudio, which copies the id, name and
 * url attributes. Only records that pass IsValid are kept. An element that fails to parse is
 * dropped instead of ending the whole read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Alvotor.Utilities.MediaIDServices.TheMovieDB
{
	/// <summary>
	/// Movie Studio
	/// </summary>
	public class TmdbStudio
	{
		/// <summary>
		/// Gets/sets the Id
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Gets/sets the name
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets/sets the url
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// Checks if the object contains the minimal required data
		/// </summary>
		/// <returns>True if studio is valid</returns>
		public bool IsValid()
		{
			// Name is never checked, so a studio with a positive Id and a non-empty Url is valid
			// even without a name.
			if (Id <= 0)
				return false;
			if (String.IsNullOrEmpty(Url))
				return false;
			return true;
		}

		/// <summary>
		/// Takes a 'studio' XmlNode and reads its contents into an TmdbStudio object
		/// </summary>
		/// <param name="xmlNode">XML studio node</param>
		/// <returns>Studio object representing the studio XML node</returns>
		private static TmdbStudio ReadStudio(XmlNode xmlNode)
		{
			if (xmlNode == null)
				throw new ArgumentNullException("xmlNode");
			// The match is exact and case-sensitive, so an element named "Studio" throws here.
			if (!xmlNode.Name.Equals("studio"))
				throw new Exception("Root tag (studio) missing");
			var xmlns = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
			xmlns.AddNamespace("x", xmlNode.NamespaceURI);

			//We've got a valid studio node, process its attributes
			var studio = new TmdbStudio();
			XmlAttribute attr = xmlNode.Attributes["id"];
			if (attr != null)
			{
				// A missing or non-numeric id leaves Id at 0, which IsValid later rejects.
				try
				{
					studio.Id = Int32.Parse(attr.Value);
				}
				catch
				{
				}
			}
			attr = xmlNode.Attributes["name"];
			if (attr != null)
				studio.Name = attr.Value;
			attr = xmlNode.Attributes["url"];
			if (attr != null)
				studio.Url = attr.Value;
			return studio;
		}

		/// <summary>
		/// Extracts Studio objects from an XML node
		/// </summary>
		/// <param name="xmlNode">Studios XML node</param>
		/// <returns>Studio objects</returns>
		public static List<TmdbStudio> ReadStudios(XmlNode xmlNode)
		{
			if (xmlNode == null)
				throw new ArgumentNullException("xmlNode");
			if (!xmlNode.Name.Equals("studios"))
				throw new Exception("Root tag (studios) missing");
			var xmlns = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
			xmlns.AddNamespace("x", xmlNode.NamespaceURI);

			//Process all the studios in the studios node
			var studios = new List<TmdbStudio>();
			// The x prefix is bound above to the parent's namespace, so only studio children in
			// that same namespace are found, including the empty namespace.
			XmlNodeList xmlNodeList = xmlNode.SelectNodes("x:studio", xmlns);
			foreach (XmlNode node in xmlNodeList)
			{
				// Exceptions from one child are swallowed so the others still load; the returned
				// list is never null but may be empty.
				try
				{
					var studio = ReadStudio(node);
					if ((studio != null) && (studio.IsValid()))
						studios.Add(studio);
				}
				catch
				{
				}
			}
			return studios;
		}
	}
}
