/*
 * Keeps two in-memory token stores for sign-in: short-lived initial tokens issued before a user
 * authenticates, and authorized tokens mapped to an AuthorizedUser after sign-in. Initial tokens
 * are random hex strings recorded with their issue time and consumed once through
 * RemoveInitialToken. Each NewInitialToken call first purges tokens older than five minutes.
 * Authorized tokens expire once Lifetime has passed since their SignedIn time, and GetSignedIn
 * stamps SignedIn with the current time on every hit, so a token lives as long as it keeps being
 * used. Keys are stored upper-cased, lookups upper-case the given token, and every dictionary
 * access happens under a lock on that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace EltaTo.IWS.Common
{
    public class UserAuthentication
    {
        //<summary>
        //Lifetime of token (minutes)
        //</summary>
        private TimeSpan _lifetime = TimeSpan.FromMinutes(value: 10);

        /// <summary>
        /// A change here takes effect at the next cleanup: GetSignedIn, SignOut and the
        /// parameterless CleanAuthorizedTokens all pass it as the age limit.
        /// </summary>
        public TimeSpan Lifetime
        {
            get
            {
                return _lifetime;
            }
            set
            {
                _lifetime = value;
            }
        }

        //<summary>
        //Initial tokens (time-limited tokens handed out before a user signs in)
        //</summary>
        private Dictionary<string, DateTime> _initialTokens = new Dictionary<string, DateTime>();
        /// <summary>
        /// Removes initial tokens whose issue time plus olderThan lies before now; with olderThan
        /// of 300 seconds, a token issued at time t goes once the clock passes t + 300 s. Keys are
        /// copied to an array first because removing from the dictionary while enumerating its Keys
        /// would throw.
        /// </summary>
        public void CleanInitialTokens(TimeSpan olderThan)
        {
            lock (_initialTokens)
            {
                string[] keys = _initialTokens.Keys.ToArray();
                foreach (string key in keys)
                {
                    DateTime cutOffTime = this._initialTokens[key].Add(olderThan);
                    if (cutOffTime < DateTime.Now) { _initialTokens.Remove(key: key); }
                }
            }
        }
        public string NewInitialToken()
        {
            // This five-minute cutoff is fixed and does not depend on Lifetime.
            this.CleanInitialTokens(olderThan: TimeSpan.FromSeconds(value: 300));
            
            lock (this._initialTokens)
            {
                DateTime now = DateTime.Now;
                // 32 random bytes give 64 hex characters; BitConverter joins bytes with dashes,
                // which are stripped, e.g. bytes 0A and 1F give "0A-1F" and then "0A1F".
                byte[] buffer = new byte[32];
                string key;
                using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
                {
                    // A new value is drawn only if the key already exists, so a new token never
                    // overwrites a live one.
                    do
                    {
                        generator.GetBytes(buffer);
                        key = BitConverter.ToString(buffer).Replace("-", "").ToUpper();
                    }
                    while (this._initialTokens.ContainsKey(key: key));
                }
                this._initialTokens.Add(key: key, value: now);
                return key;
            }
        }
        /// <summary>
        /// Matching ignores case because keys are stored upper-cased; the entry is removed on a
        /// match, so only the first call with a given token returns true.
        /// </summary>
        public bool RemoveInitialToken(string token)
        {
            if (string.IsNullOrEmpty(value: token)) { return false; }
            lock (this._initialTokens)
            {
                if (this._initialTokens.ContainsKey(key: token.ToUpper()))
                {
                    this._initialTokens.Remove(key: token.ToUpper());
                    return true;
                }
                else { return false; }
            }
        }
        //<summary>
        //Authorized tokens (tokens allocated when an user is signed in)
        //</summary>
        private Dictionary<string, AuthorizedUser> _authorizedTokens = new Dictionary<string, AuthorizedUser>();
        /// <summary>
        /// Expiry is measured from SignedIn, which GetSignedIn refreshes, so this removes tokens
        /// idle longer than olderThan; keys are copied first so removal inside the loop is allowed.
        /// </summary>
        public void CleanAuthorizedTokens(TimeSpan olderThan)
        {
            lock (this._authorizedTokens)
            {
                string[] keys = this._authorizedTokens.Keys.ToArray();
                foreach (string key in keys)
                {
                    AuthorizedUser value = this._authorizedTokens[key: key];
                    // A null entry has no SignedIn to test, so it is dropped.
                    if (value == null) { this._authorizedTokens.Remove(key: key); continue; }
                    DateTime cutOffTime = value.SignedIn.Add(olderThan);
                    if (cutOffTime < DateTime.Now) { this._authorizedTokens.Remove(key: key); }
                }
            }
        }
        public void CleanAuthorizedTokens()
        {
            this.CleanAuthorizedTokens(olderThan: this.Lifetime);
        }
        /// <summary>
        /// Dictionary.Add throws ArgumentException if the upper-cased token is already present, so
        /// a token cannot be registered again until it is signed out or cleaned away.
        /// </summary>
        public void AddAuthorizedToken(string token, AuthorizedUser user)
        {
            if (string.IsNullOrEmpty(value: token)) { throw new ArgumentNullException(paramName: "token"); }
            if (user == null) { throw new ArgumentNullException(paramName: "user"); }

            lock (this._authorizedTokens) { this._authorizedTokens.Add(key: token.ToUpper(), value: user); }
        }
        public AuthorizedUser GetSignedIn(string token)
        {
            // The purge runs before the empty-token check, so even a null token triggers cleanup.
            this.CleanAuthorizedTokens(olderThan: this.Lifetime);
            if (string.IsNullOrEmpty(value: token)) { return null; }
            lock (this._authorizedTokens)
            {
                string key = token.ToUpper();
                if (this._authorizedTokens.ContainsKey(key: key))
                {
                    // Touching SignedIn slides the expiry: with the 10-minute default Lifetime, a
                    // token used every 5 minutes never expires.
                    this._authorizedTokens[key: key].SignedIn = DateTime.Now;
                    return this._authorizedTokens[key: key];
                }
                else { return null; }
            }
        }
        /// <summary>
        /// Removing an absent key does nothing, so signing out an unknown or already removed token
        /// has no effect.
        /// </summary>
        public void SignOut(string token)
        {
            this.CleanAuthorizedTokens(olderThan: this.Lifetime);
            if (string.IsNullOrEmpty(value: token)) { return; }
            lock (this._authorizedTokens)
            {
                string key = token.ToUpper();
                this._authorizedTokens.Remove(key: key);
            }
        }
    }
}
