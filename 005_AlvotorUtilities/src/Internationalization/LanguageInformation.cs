/*
 * Describes one available language: a display name, a Windows LCID and the dictionary file it was
 * loaded from. The defaults are "English (American)" and 1033. ToString gives, for example,
 * "English (American) (1033)", and just the name when LCID is 0 or negative.
 */
using System.IO;

namespace Alvotor.Utilities.Internationalization
{
    public class LanguageInformation
    {
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        string _name = "English (American)";

        public int LCID
        {
            get { return _lcid; }
            set { _lcid = value; }
        }
        int _lcid = 1033;

        public FileInfo File
        {
            get { return _file; }
            set { _file = value; }
        }
        FileInfo _file;

        public override string ToString()
        {
            if (LCID > 0)
                return Name + " (" + LCID.ToString() + ")";

            return Name;
        }
    }
}
