/*
 * Parses the category elements of a categories node into TmdbCategory objects, reading id, type,
 * name and url from attributes. ReadCategories selects the child elements and keeps only those
 * that parse without throwing and pass IsValid.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Alvotor.Utilities.MediaIDServices;

namespace Alvotor.Utilities.MediaIDServices.TheMovieDB
{
    #region TmdbCategory

    //TmdbCategory
    public class TmdbCategory
    {
        public int Id
        {
            get;
            set;
        }

        public string Type
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }

        /// <summary>
        /// A category needs a positive Id and a non-empty Url; Type and Name may be missing.
        /// </summary>
        public bool IsValid()
        {
            if (Id <= 0)
                return false;
            if (string.IsNullOrEmpty(Url))
                return false;

            return true;
        }

        /// <summary>
        /// Builds one category from a node that must be named 'category'; absent attributes leave
        /// their properties null.
        /// </summary>
        static TmdbCategory ReadCategory(XmlNode xmlNode)
        {
            if (xmlNode == null)
                throw new ArgumentNullException("xmlNode");

            if (!xmlNode.Name.Equals("category"))
                throw new Exception("Root tag (category) missing");

            XmlNamespaceManager xnm = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
            xnm.AddNamespace("x", xmlNode.NamespaceURI);

            TmdbCategory cat = new TmdbCategory();

            // A missing or non-numeric id leaves Id at 0, which IsValid rejects.
            XmlAttribute attrib = xmlNode.Attributes["id"];
            if (attrib != null)
            {
                try
                {
                    cat.Id = int.Parse(attrib.Value);
                }
                catch { }
            }

            attrib = xmlNode.Attributes["type"];
            if (attrib != null)
                cat.Type = attrib.Value;

            attrib = xmlNode.Attributes["name"];
            if (attrib != null)
                cat.Name = attrib.Value;

            attrib = xmlNode.Attributes["url"];
            if (attrib != null)
                cat.Url = attrib.Value;


            return cat;
        }

        public static List<TmdbCategory> ReadCategories(XmlNode xmlNode)
        {
            if (xmlNode == null)
                throw new ArgumentNullException("xmlNode");

            if (!xmlNode.Name.Equals("categories"))
                throw new Exception("Root tag (categories) missing");

            // Binding prefix x to the parent's namespace lets the XPath below match category
            // children in a default namespace, which an unprefixed name would not match.
            XmlNamespaceManager xnm = new XmlNamespaceManager(xmlNode.OwnerDocument.NameTable);
            xnm.AddNamespace("x", xmlNode.NamespaceURI);

            List<TmdbCategory> cats = new List<TmdbCategory>();
            XmlNodeList categoryNodes = xmlNode.SelectNodes("x:category", xnm);
            // Entries that throw or fail IsValid are skipped, so the result may be empty but is
            // never null.
            foreach (XmlNode cNode in categoryNodes)
            {
                try
                {
                    TmdbCategory cat = ReadCategory(cNode);
                    if (cat != null && cat.IsValid())
                        cats.Add(cat);
                }
                catch
                {
                }
            }
            return cats;
        }


    }
    #endregion
}
