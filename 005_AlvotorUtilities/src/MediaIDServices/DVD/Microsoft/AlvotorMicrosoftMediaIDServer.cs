/*
 * Looks up DVD metadata on a remote web service by a 16-character disc id, turns the XML reply
 * into MicrosoftDVDDisc and MicrosoftDVDTitle objects, and downloads cover images. FetchDisc runs
 * the whole chain. CreateURL and PrepDiscID build the lookup address, PrepRequest applies headers
 * and timeouts, and FetchXML loads the reply into an XmlDocument. ReadDisc then checks the
 * METADATA root and passes its first child to MicrosoftDVDDisc.Read, which fills the disc and
 * calls MicrosoftDVDTitle.Read for each title element. The two host names are shared public static
 * fields read on every request, and setting RawTitle on either class also derives Title and
 * AspectRatio through TextTool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Xml;
using System.Text.RegularExpressions;
using System.Drawing;

using Alvotor.Utilities.Extensions;

namespace Alvotor.Utilities.MediaIDServices.DVD.Microsoft
{
    public class MicrosoftDVDTool
    {
        /// <summary>
        /// Turns the 16-character id into two 8-character halves joined by '|', so 0123456789ABCDEF
        /// becomes 01234567|89ABCDEF. Null, empty or any other length gives null, which is why
        /// CreateURL repeats the same guard before appending the result.
        /// </summary>
        static string PrepDiscID(string discID)
        {
            if (string.IsNullOrEmpty(discID))
                return null;

            if (discID.Length != 16)
                return null;

            StringBuilder sb = new StringBuilder();
            sb.Append(discID.SafeSubstring(0, 8));
            sb.Append("|");
            sb.Append(discID.SafeSubstring(8, 16));

            return sb.ToString();
        }

        /// <summary>
        /// Sets the fixed headers and both timeouts on the request and returns the same instance; a
        /// null request comes back as null. A timeout of zero or less becomes 60000 ms, which is
        /// how FetchDisc's default arguments of 0 turn into one minute. Timeout bounds the wait in
        /// GetResponse, and ReadWriteTimeout bounds each read from the response stream.
        /// </summary>
        static HttpWebRequest PrepRequest(HttpWebRequest request, int connectTimeout, int readTimeout)
        {
            if (request == null)
                return null;

            request.Accept = "*/*";
            request.Connection = "Keep Alive";
            request.UserAgent = "Windows-Media-Player/10.00.00.3646";
            request.AllowAutoRedirect = true;
            if(connectTimeout <= 0)
                request.Timeout = 60000;
            else
                request.Timeout = connectTimeout;
            if (readTimeout <= 0)
                request.ReadWriteTimeout = 60000;
            else
                request.ReadWriteTimeout = readTimeout;

            return request;
        }

        /// <summary>
        /// Both hosts are mutable static fields, so assigning one redirects every later request in
        /// the process; lookups and cover art use different hosts.
        /// </summary>
        public static string MICROSOFT_SERVER_XML = "windowsmedia.com";
        public static string MICROSOFT_SERVER_ART = "services.windowsmedia.com";

        /// <summary>
        /// Builds the lookup address from the fixed query parameters with the prepared id last. Its
        /// length check matches PrepDiscID's, so the appended id is never null here, and an invalid
        /// id makes this method return null instead of an address.
        /// </summary>
        static string CreateURL(string discID)
        {
            if (string.IsNullOrEmpty(discID))
                return null;

            if (discID.Length != 16)
                return null;

            StringBuilder sb = new StringBuilder();
            sb.Append("http://");
            sb.Append(MICROSOFT_SERVER_XML);
            sb.Append("/redir/GetMDRDVD.asp?locale=409&geoid=f4&version=10.0.0.3646&userlocale=409&DVDID=");
            sb.Append(PrepDiscID(discID));

            return sb.ToString();
        }

        /// <summary>
        /// Downloads and parses the reply for one disc id. It returns null only when the id cannot
        /// form an address. Network failures and error status codes surface as the WebException
        /// that GetResponse throws, and malformed XML surfaces as the exception from Load.
        /// </summary>
        public static XmlDocument FetchXML(string discID, int connectTimeout, int readTimeout)
        {
            string url = CreateURL(discID);
            if (string.IsNullOrEmpty(url))
                return null;

            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request = PrepRequest(request, connectTimeout, readTimeout);

            HttpWebResponse response = request.GetResponse() as HttpWebResponse;

            XmlDocument doc = new XmlDocument();
            // With no resolver, references in the reply to external DTDs or entities are not
            // fetched while loading.
            doc.XmlResolver = null;

            doc.Load(response.GetResponseStream());
            // Closing hands the connection back; left open, a later lookup on the same host waits
            // out its timeout for one of the two connections allowed per host.
            response.Close();
            return doc;
        }

        /// <summary>
        /// Downloads one cover image, with partialURL placed verbatim between the fixed path and
        /// the query, without escaping. The returned Image reads from the in-memory copy; the
        /// caller owns it and should dispose it.
        /// </summary>
        public static Image FetchArt(string partialURL, int connectTimeout, int readTimeout)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("http://");
            sb.Append(MICROSOFT_SERVER_ART);
            sb.Append("/dvdcover/");
            sb.Append(partialURL);
            sb.Append("?locale=409&geoid=f4&version=10.0.0.3646&userlocale=409");

            HttpWebRequest request = WebRequest.Create(sb.ToString()) as HttpWebRequest;
            request = PrepRequest(request, connectTimeout, readTimeout);

            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            // Read into memory (the image keeps reading its stream) so the response can be closed.
            MemoryStream data = new MemoryStream();
            response.GetResponseStream().CopyTo(data);
            response.Close();
            Image img = Image.FromStream(data);

            return img;
        }

        /// <summary>
        /// A null document throws ArgumentNullException, so FetchDisc with an invalid id, where
        /// FetchXML returns null, ends here with that exception rather than returning null. The
        /// root name check is case-sensitive, and only the first child is passed on: if a comment
        /// precedes MDR-DVD, Read throws.
        /// </summary>
        public static MicrosoftDVDDisc ReadDisc(XmlDocument doc)
        {
            if (doc == null)
                throw new ArgumentNullException("doc");

            XmlElement root = doc.DocumentElement;
            if (!root.Name.Equals("METADATA"))
                throw new Exception("Root tag (METADATA) missing");

            XmlNode node = root.FirstChild;
            return MicrosoftDVDDisc.Read(node);
        }

        /// <summary>
        /// Omitted timeouts stay 0, and PrepRequest turns them into 60000 ms.
        /// </summary>
        public static MicrosoftDVDDisc FetchDisc(string discID, int connectTimeout = 0, int readTimeout = 0)
        {
            XmlDocument doc = FetchXML(discID, connectTimeout, readTimeout);
            return ReadDisc(doc);
        }
    }

    #region MicrosoftDVDDisc

    /// <summary>
    /// Serializable disc record built by Read, in which only properties marked DataMember are
    /// written. ReleaseYear, ReleaseMonth and ReleaseDay are recomputed from ReleaseDate on every
    /// read. Property setters also run during deserialization, so ReleaseDate is reformatted again
    /// and setting RawTitle recomputes Title and AspectRatio.
    /// </summary>
    [System.Runtime.Serialization.DataContract( Name = "MicrosoftDVDDisc", Namespace = "http://www.alvotor.com/2011" )]
    public class MicrosoftDVDDisc
    {
        #region version - property

        /// <summary>
        /// Stays 0 when the version element is absent or its text does not parse as a float.
        /// </summary>
        float _version = 0;

        [System.Runtime.Serialization.DataMember]
        public float Version
        {
            get 
            {
                return _version;
            }
            set 
            {
                _version = value;
            }
        }

        #endregion

        #region rawTitle / title / aspectratio - property

        string _rawTitle = "";
        string _title = "";
        [System.Runtime.Serialization.DataMember]
        public string RawTitle
        {
            get
            {
                return _rawTitle;
            }
            // Setting the raw text also overwrites Title and AspectRatio with values derived from
            // it. For example, 'Twins [R] [DD Progressive HLD WS]' gives Title 'Twins ' (spaces
            // collapsed but not trimmed) and AspectRatio 'Widescreen'. To override those values,
            // set Title or AspectRatio after RawTitle. A null raw title sets both to null.
            set
            {
                _rawTitle = value;
                Title = TextTool.RawTitle_Clean(_rawTitle);
                AspectRatio = TextTool.RawTitle_GetAspectRatio(_rawTitle);
            }
        }

        [System.Runtime.Serialization.DataMember]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        #endregion

        #region releaseDate - property

        string _releaseDate = "";

        [System.Runtime.Serialization.DataMember]
        public string ReleaseDate
        {
            get
            {
                return _releaseDate;
            }
            set
            {
                // Stored in FormatReleaseDate's dash-joined form, so '1 SEP-2008' is kept as
                // '1-SEP-2008'; null stays null.
                _releaseDate = TextTool.FormatReleaseDate(value);
            }
        }

        /// <summary>
        /// Computed on each read from the first dash-separated field of ReleaseDate; it is 0 when
        /// ReleaseDate is null or that field is not an integer.
        /// </summary>
        public int ReleaseYear
        {
            get
            {
                int? year = TextTool.ExtractReleaseYear(ReleaseDate);
                if (year == null)
                    return 0;
                return (int)year;
            }
        }

        /// <summary>
        /// Uses the second field, which must be numeric. For 19-OCT-1988 the field OCT fails to
        /// parse, so this reports 0.
        /// </summary>
        public int ReleaseMonth
        {
            get
            {
                int? month = TextTool.ExtractReleaseMonth(ReleaseDate);
                if (month == null)
                    return 0;
                return (int)month;
            }
        }

        /// <summary>
        /// Uses the third field; it is 0 when there are fewer than three fields or the third is not
        /// an integer.
        /// </summary>
        public int ReleaseDay
        {
            get
            {
                int? day = TextTool.ExtractReleaseDay(ReleaseDate);
                if (day == null)
                    return 0;
                return (int)day;
            }
        }

        #endregion
        
        #region MPAARating - property
        
        string _mpaaRating = "";

        [System.Runtime.Serialization.DataMember]
        public string MPAARating
        {
            get
            {
                return _mpaaRating;
            }
            set
            {
                _mpaaRating = value;
            }
        }

        #endregion

        #region aspectRatio - property

        string _aspectRatio = "";
        
        [System.Runtime.Serialization.DataMember]
        public string AspectRatio
        {
            get
            {
                return _aspectRatio;
            }
            set
            {
                _aspectRatio = value;
            }
        }

        #endregion

        #region director - property

        string _director = "";

        [System.Runtime.Serialization.DataMember]
        public string Director
        {
            get
            {
                return _director;
            }
            set
            {
                _director = value;
            }
        }

        #endregion

        #region studio - property

        string _studio = "";

        [System.Runtime.Serialization.DataMember]
        public string Studio
        {
            get
            {
                return _studio;
            }
            set
            {
                _studio = value;
            }
        }

        #endregion

        #region genre - property

        string _genre = "";

        [System.Runtime.Serialization.DataMember]
        public string Genre
        {
            get
            {
                return _genre;
            }
            set
            {
                _genre = value;
            }
        }

        #endregion

        #region actor - property

        //<leadPerformers>Danny DeVito;Arnold Schwarzenegger</leadPerformers>
        //<actors>Danny DeVito;Arnold Schwarzenegger;Kelly Preston</actors>

        List<string> _actors = null;
        /// <summary>
        /// The getter creates the list on first use, so callers never receive null, even after the
        /// setter has stored null.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public List<string> Actors
        {
            get
            {
                if (_actors == null)
                    _actors = new List<string>();
                return _actors;
            }
            set
            {
                _actors = value;
            }
        }

        /// <summary>
        /// Adds a trimmed name unless an equal one, ignoring case, is already present, so the first
        /// spelling seen wins and arrival order is kept. For example, leadPerformers 'A;B' followed
        /// by actors 'a;B;C' leaves A, B, C. Null or empty input is skipped. Each add scans the
        /// whole list.
        /// </summary>
        void AddActor(string name)
        {
            if (_actors == null)
                _actors = new List<string>();

            if (string.IsNullOrEmpty(name))
                return;
            name = name.Trim();

            foreach(string actor in _actors)
            {
                if (actor.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return;
            }
            _actors.Add(name);
        }

        #endregion - property

        #region artLocation - property

        string _artLocation = "";
        [System.Runtime.Serialization.DataMember]
        public string ArtLocation
        {
            get
            {
                return _artLocation;
            }
            set
            {
                _artLocation = value;
            }
        }

        #endregion

        #region titles - property

        List<MicrosoftDVDTitle> _titles = null;

        [System.Runtime.Serialization.DataMember]
        public List<MicrosoftDVDTitle> Titles
        {
            get
            {
                if (_titles == null)
                    _titles = new List<MicrosoftDVDTitle>();
                return _titles;
            }
            set
            {
                _titles = value;
            }
        }

        /// <summary>
        /// Keeps only titles with a positive Number and a non-empty Title; a titleNum that failed
        /// to parse leaves Number at 0, so the title is dropped here. Titles stay in document order
        /// and duplicates are not checked, unlike chapters, which are kept sorted.
        /// </summary>
        void AddTitle(MicrosoftDVDTitle title)
        {
            if (title == null)
                return;
            if (title.Number <= 0)
                return;
            if(string.IsNullOrEmpty(title.Title))
                return;

            Titles.Add(title);
        }

        #endregion

        /// <summary>
        /// Only the cleaned Title is required. A raw title made entirely of bracketed parts, such
        /// as '[WS]', cleans to an empty string and makes the disc invalid.
        /// </summary>
        public bool IsValid()
        {
            if (string.IsNullOrEmpty(Title))
                return false;

            return true;
        }

        
        #region Read - static method

        /// <summary>
        /// Builds a disc from an MDR-DVD element, whose name must match exactly. Every child
        /// element is optional and looked up by plain name. A missing child leaves its property at
        /// the default of 0, an empty string or an empty list.
        /// </summary>
        public static MicrosoftDVDDisc Read(XmlNode xmlNode)
        {
            if (xmlNode == null)
                throw new ArgumentNullException("xmlNode");


            if (!xmlNode.Name.Equals("MDR-DVD"))
                throw new Exception("Root tag (MDR-DVD) missing");

            MicrosoftDVDDisc disc = new MicrosoftDVDDisc();

            XmlNode node = null;
            
            //<version>1.1.0.02</version>
            node = xmlNode.SelectSingleNode("version");
            if (node != null)
            {
                try
                {
                    disc.Version = float.Parse(node.InnerText);
                }
                catch { }
            }

            //<dvdTitle>Twins [R] [DD Progressive HLD WS]</dvdTitle>
            node = xmlNode.SelectSingleNode("dvdTitle");
            if (node != null)
                disc.RawTitle = node.InnerText;

            //<releaseDate>19-OCT-1988</releaseDate>
            node = xmlNode.SelectSingleNode("releaseDate");
            if (node != null)
                disc.ReleaseDate = node.InnerText;
            
            //<MPAARating>PG-13</MPAARating>
            node = xmlNode.SelectSingleNode("MPAARating");
            if (node != null)
                disc.MPAARating = node.InnerText;
            //<director>Ivan Reitman</director>
            node = xmlNode.SelectSingleNode("director");
            if (node != null)
                disc.Director = node.InnerText;
            //<studio>MCA</studio>
            node = xmlNode.SelectSingleNode("studio");
            if (node != null)
                disc.Studio = node.InnerText;
            //<genre>Comedy</genre>
            node = xmlNode.SelectSingleNode("genre");
            if (node != null)
                disc.Genre = node.InnerText;

            //<leadPerformers>Danny DeVito;Arnold Schwarzenegger</leadPerformers>
            node = xmlNode.SelectSingleNode("leadPerformers");
            // Lead performers are added first so they head the actor list; the later actors
            // element adds only names that are not already present.
            if (node != null)
            {
                // Splitting on ';' yields empty pieces for doubled or trailing separators, and
                // AddActor skips them.
                string[] names = Regex.Split(node.InnerText, ";");
                foreach( string name in names )
                {
                    disc.AddActor(name);
                }
            }
            //<actors>Danny DeVito;Arnold Schwarzenegger;Kelly Preston</actors>
            node = xmlNode.SelectSingleNode("actors");
            if (node != null)
            {
                string[] names = Regex.Split(node.InnerText, ";");
                foreach (string name in names)
                {
                    disc.AddActor(name);
                }
            }

            //<largeCoverParams>n/o~10~8134~f~59~64</largeCoverParams>
            node = xmlNode.SelectSingleNode("largeCoverParams");
            // The large cover parameters take priority; the small ones are used only when the
            // large element is absent or empty.
            if (node != null)
                disc.ArtLocation = node.InnerText;
            //<smallCoverParams>n/o~9~8133~f~59~60</smallCoverParams>
            node = xmlNode.SelectSingleNode("smallCoverParams");
            if (node != null && string.IsNullOrEmpty(disc.ArtLocation))
                disc.ArtLocation = node.InnerText;

            // Each title is parsed on its own, so a title whose Read throws is skipped silently
            // and the rest of the disc still loads.
            XmlNodeList titleNodes = xmlNode.SelectNodes("title");
            foreach(XmlNode tNode in titleNodes)
            {
                try
                {
                    disc.AddTitle(MicrosoftDVDTitle.Read(tNode));
                }
                catch { }
            }
            return disc;
        }

        #endregion
    }
    #endregion

    #region MicrosoftDVDTitle

    /// <summary>
    /// Serializable record for one title on the disc. It has the same RawTitle derivation as the
    /// disc, plus a chapter list kept sorted. CompareTo orders titles by Number, with Title
    /// breaking ties.
    /// </summary>
    [System.Runtime.Serialization.DataContract( Name = "MicrosoftDVDTitle", Namespace = "http://www.alvotor.com/2011" )]
    public class MicrosoftDVDTitle : IComparable<MicrosoftDVDTitle>
    {
        #region titleNum - property

        int _number = 0;

        [System.Runtime.Serialization.DataMember]
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value;
            }
        }

        #endregion

        #region rawTitle / title / aspectratio - property

        string _rawTitle = "";
        string _title = "";
        [System.Runtime.Serialization.DataMember]
        public string RawTitle
        {
            get
            {
                return _rawTitle;
            }
            set
            {
                _rawTitle = value;
                Title = TextTool.RawTitle_Clean(_rawTitle);
                AspectRatio = TextTool.RawTitle_GetAspectRatio(_rawTitle);
            }
        }

        [System.Runtime.Serialization.DataMember]
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
            }
        }

        #endregion

        #region MPAARating - property

        string _mpaaRating = "";

        [System.Runtime.Serialization.DataMember]
        public string MPAARating
        {
            get
            {
                return _mpaaRating;
            }
            set 
            { 
                _mpaaRating = value;
            }
        }
        #endregion

        #region aspectRatio - property

        string _aspectRatio = "";
        
        [System.Runtime.Serialization.DataMember]
        public string AspectRatio
        {
            get
            {
                return _aspectRatio;
            }
            set
            {
                _aspectRatio = value;
            }
        }

        #endregion

        #region director - property

        string _director = "";

        [System.Runtime.Serialization.DataMember]
        public string Director
        {
            get
            {
                return _director;
            }
            set
            {
                _director = value;
            }
        }

        #endregion

        #region studio - property

        string _studio = "";

        [System.Runtime.Serialization.DataMember]
        public string Studio
        {
            get
            {
                return _studio;
            }
            set
            {
                _studio = value;
            }
        }

        #endregion

        #region genre - property

        string _genre = "";

        [System.Runtime.Serialization.DataMember]
        public string Genre
        {
            get
            {
                return _genre;
            }
            set
            {
                _genre = value;
            }
        }

        #endregion

        #region actor - property

        //<leadPerformers>Danny DeVito;Arnold Schwarzenegger</leadPerformers>
        //<actors>Danny DeVito;Arnold Schwarzenegger;Kelly Preston</actors>
        
        List<string> _actors = null;
        
        [System.Runtime.Serialization.DataMember]
        public List<string> Actors
        {
            get
            {
                if (_actors == null)
                    _actors = new List<string>();
                return _actors;
            }
            set
            {
                _actors = value;
            }
        }

        /// <summary>
        /// Trims first, so whitespace-only names are dropped. The name must not be null, because
        /// Trim runs before the empty check. Duplicates are detected ignoring case, and the first
        /// spelling is kept.
        /// </summary>
        void AddActor(string name)
        {
            if (_actors == null)
                _actors = new List<string>();

            name = name.Trim();
            if (string.IsNullOrEmpty(name))
                return;

            name = name.Trim();
            foreach(string actor in _actors)
            {
                if (actor.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return;
            }
            _actors.Add(name);
        }

        #endregion - property

        #region chapters - property

        List<MicrosoftDVDChapter> _chapters = null;

        [System.Runtime.Serialization.DataMember]
        public List<MicrosoftDVDChapter> Chapters
        {
            get
            {
                if (_chapters == null)
                    _chapters = new List<MicrosoftDVDChapter>();
                return _chapters;
            }
            set
            {
                _chapters = value;
            }
        }

        /// <summary>
        /// Applies the same filter as AddTitle, then re-sorts the whole list on every add so it
        /// stays ordered by MicrosoftDVDChapter's comparison. List.Sort throws
        /// InvalidOperationException if chapters cannot be compared, and each add costs a full
        /// sort.
        /// </summary>
        void AddChapter(MicrosoftDVDChapter chapter)
        {
            if (chapter == null)
                return;
            if (chapter.Number <= 0)
                return;
            if (string.IsNullOrEmpty(chapter.Title))
                return;

            Chapters.Add(chapter);
            Chapters.Sort();
        }

        #endregion

        #region IComparable<MicrosoftDVDTitle> Members

        /// <summary>
        /// Orders by Number first, so title 2 sorts before title 10, then by the culture-sensitive
        /// string comparison of Title. A null argument compares as equal (0) rather than greater.
        /// </summary>
        public int CompareTo(MicrosoftDVDTitle title)
        {
            if (title == null)
                return 0;
            if (Number > title.Number)
                return 1;
            if (Number < title.Number)
                return -1;
            return Title.CompareTo(title.Title);
        }
        #endregion

        #region Read - static method

        /// <summary>
        /// Builds a title from an element that must be named 'title'; all children are optional. A
        /// non-numeric titleNum leaves Number at 0, which makes the disc's AddTitle drop the title.
        /// </summary>
        public static MicrosoftDVDTitle Read(XmlNode xmlNode)
        {
            if (xmlNode == null)
                throw new ArgumentNullException("xmlNode");


            if (!xmlNode.Name.Equals("title"))
                throw new Exception("Root tag (title) missing");

            MicrosoftDVDTitle title = new MicrosoftDVDTitle();
            
            //<titleNum>1</titleNum>
            XmlNode node = xmlNode.SelectSingleNode("titleNum");
            if (node != null)
            {
                try
                {
                    title.Number = int.Parse(node.InnerText);
                }
                catch { }
            }

            //<titleTitle>Twins</titleTitle>
            node = xmlNode.SelectSingleNode("titleTitle");
            if (node != null)
                title.RawTitle = node.InnerText;

            //<MPAARating>PG-13</MPAARating>
            node = xmlNode.SelectSingleNode("MPAARating");
            if (node != null)
                title.MPAARating = node.InnerText;
            //<director>Ivan Reitman</director>
            node = xmlNode.SelectSingleNode("director");
            if (node != null)
                title.Director = node.InnerText;
            //<studio>MCA</studio>
            node = xmlNode.SelectSingleNode("studio");
            if (node != null)
                title.Studio = node.InnerText;
            //<genre>Comedy</genre>
            node = xmlNode.SelectSingleNode("genre");
            if (node != null)
                title.Genre = node.InnerText;

            //<leadPerformers>Danny DeVito;Arnold Schwarzenegger</leadPerformers>
            node = xmlNode.SelectSingleNode("leadPerformers");
            if (node != null)
            {
                string[] names = Regex.Split(node.InnerText, ";");
                foreach(string name in names)
                {
                    title.AddActor(name);
                }
            }
            //<actors>Danny DeVito;Arnold Schwarzenegger;Kelly Preston</actors>
            node = xmlNode.SelectSingleNode("actors");
            if (node != null)
            {
                string[] names = Regex.Split(node.InnerText, ";");
                foreach (string name in names)
                {
                    title.AddActor(name);
                }
            }

            // A chapter whose Read throws is skipped; valid chapters enter in sorted position
            // through AddChapter.
            XmlNodeList chapterNodes = xmlNode.SelectNodes("chapter");
            foreach(XmlNode cNode in chapterNodes)
            {
                try
                {
                    title.AddChapter(MicrosoftDVDChapter.Read(cNode));
                }
                catch { }
            }
            return title;
        }

        #endregion
    }

    #endregion
}
