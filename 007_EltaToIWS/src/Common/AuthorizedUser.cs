using System;

namespace EltaTo.IWS.Common
{
    /// <summary>A signed-in user held against an authorized token.</summary>
    public class AuthorizedUser
    {
        private DateTime _signedIn = DateTime.Now;

        /// <summary>When the user signed in or last used the token.</summary>
        public DateTime SignedIn
        {
            get { return _signedIn; }
            set { _signedIn = value; }
        }
    }
}
