/*
 * Keeps one shared instance that knows the folder of translation XML files and the
 * LanguageDictionary currently selected. GetAvailableLanguages reads each file in that folder to
 * list its language, and can select the file that matches the current culture. Select loads a file
 * and installs it through the Dictionary setter. That setter raises OnPreviewSelected with the
 * outgoing language, stores the new dictionary, and then raises OnSelected with the incoming one.
 * Lookup sends text through the selected dictionary, or returns the key unchanged when nothing is
 * selected.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Globalization;

using Alvotor.Logging;
using Alvotor.Utilities.Extensions;


namespace Alvotor.Utilities.Internationalization
{
    public class LanguageManager
    {
        #region Delegate

        public delegate void PreviewSelectedDelegate(LanguageInformation information);
        public delegate void SelectedDelegate(LanguageInformation information);

        #endregion

        #region Singleton

        static LanguageManager _singleton;

        /// <summary>
        /// Only the first call creates the instance, and it must pass a directory, because the
        /// constructor throws on null. Later calls return that same instance and ignore their
        /// argument.
        /// </summary>
        public static LanguageManager GetInstance(DirectoryInfo translationLocation = null)
        {
            if (_singleton == null) _singleton = new LanguageManager(translationLocation);
            return _singleton;
        }

        #endregion Singleton


        /// <summary>
        /// When this is false, Lookup returns null for every key instead of translating.
        /// </summary>
        public bool PerformTranslation
        {
            get { return _performTranslation; }
            set { _performTranslation = value; }
        }
        private bool _performTranslation = true;

        /// <summary>
        /// Gets all language files in translation location and extracts LanguageInformation
        /// </summary>
        /// <param name="autoSelect">automatically select language based on current culture language code</param>
        /// <returns>List of available languages</returns>
        public List<LanguageInformation> GetAvailableLanguages(bool autoSelect = false)
        {
            var available = new List<LanguageInformation>();

            if (TranslationLocation == null)
                return available;

            // A missing folder is created, so a first run yields an empty list rather than an
            // exception from GetFiles.
            if (!TranslationLocation.ReallyExists())
            {
                TranslationLocation.Create();
            }

            // This is compared with each file's "lcid" attribute. For example, a culture with LCID
            // 1033 matches a file whose root has lcid="1033".
            int currentLanguageCode = CultureInfo.CurrentCulture.LCID;

            var files = TranslationLocation.GetFiles("*.xml", SearchOption.TopDirectoryOnly);
            foreach (var file in files)
            {
                // Every file is parsed in full just to learn its language. A file with malformed
                // XML makes Read throw, and that ends the whole scan.
                var dictionary = new LanguageDictionary();
                dictionary.Read(file);
                dictionary.Information.File = file;
                available.Add(dictionary.Information);
                // Each match goes through the Dictionary setter and raises both events. When
                // several files match, the last one returned by GetFiles stays selected.
                if (autoSelect && currentLanguageCode == dictionary.Information.LCID)
                {
                    Dictionary = dictionary;
                }
            }

            return available;
        }

        public DirectoryInfo TranslationLocation
        {
            get { return _translationLocation; }
            private set { _translationLocation = value; }
        }
        DirectoryInfo _translationLocation;

        public LanguageDictionary Dictionary
        {
            get { return _dictionary; }
            // Handlers of the preview event see the language being replaced (null if none) before
            // the switch, and handlers of the selected event see the new one after it. Both events
            // fire on every assignment, even when the same dictionary is assigned again or null is
            // assigned.
            private set
            {
                if (Dictionary != null && Dictionary.Information != null)
                    NotifyOnPreviewSelected(Dictionary.Information);
                else
                    NotifyOnPreviewSelected(null);

                _dictionary = value;

                if (Dictionary != null && Dictionary.Information != null)
                    NotifyOnSelected(Dictionary.Information);
                else
                    NotifyOnSelected(null);
            }
        }
        LanguageDictionary _dictionary;


        #region Logger Support

        /// <summary>
        /// Represents the logging source for messages.
        /// </summary>
        public LogMessageSource LogSource
        {
            get { return _logSource; }
            set { _logSource = value; }
        }
        LogMessageSource _logSource = new LogMessageSource("Language Manager", "Core");

        /// <summary>
        /// The minumum level a message must be before it is logged.
        /// </summary>
        public LogLevel LogFilter
        {
            get { return _logFilter; }
            set { _logFilter = value; }
        }
        /// <summary>
        /// Log drops any message whose level is less than this filter, so with the default of
        /// Warning, calls made at the default Info level are dropped whenever Info orders below
        /// Warning.
        /// </summary>
        public LogLevel _logFilter = LogLevel.Warning;

        protected void Log(string message, LogLevel level = LogLevel.Info)
        {
            if (level < _logFilter) return;

            var logger = Logger.GetInstance();
            logger.Log(new LogMessage(_logSource, message, level));
        }
        #endregion


        #region Events

        /// <summary>
        /// The lock object is recreated on demand if the protected field has been set to null.
        /// </summary>
        protected object EventLocker
        {
            get
            {
                if (_eventLocker == null) _eventLocker = new object();
                return _eventLocker;
            }
        }
        protected object _eventLocker = new object();


        public event PreviewSelectedDelegate OnPreviewSelected
        {
            add
            {
                lock (EventLocker)
                {
                    _onPreviewSelected += value;
                }
            }
            // Removing a null handler clears all subscribers.
            remove
            {
                lock (EventLocker)
                {
                    if (value == null)
                        _onPreviewSelected = null;
                    else
                        _onPreviewSelected -= value;
                }
            }

        }

        protected PreviewSelectedDelegate _onPreviewSelected;

        /// <summary>
        /// The delegate is copied under the lock and invoked outside it. Handlers can therefore
        /// subscribe or unsubscribe while an event is being raised, and the call always uses one
        /// fixed invocation list.
        /// </summary>
        protected virtual void NotifyOnPreviewSelected(LanguageInformation information)
        {
            PreviewSelectedDelegate tmp;
            lock (EventLocker)
            {
                tmp = _onPreviewSelected;
            }
            if (tmp != null)
            {
                tmp(information);
            }
        }

        public event SelectedDelegate OnSelected
        {
            add
            {
                lock (EventLocker)
                {
                    _onSelected += value;
                }
            }
            remove
            {
                lock (EventLocker)
                {
                    if (value == null)
                        _onSelected = null;
                    else
                        _onSelected -= value;
                }
            }

        }

        protected SelectedDelegate _onSelected;

        protected virtual void NotifyOnSelected(LanguageInformation information)
        {
            SelectedDelegate tmp;
            lock (EventLocker)
            {
                tmp = _onSelected;
            }
            if (tmp != null)
            {
                tmp(information);
            }
        }
        #endregion Events

        #region Manager Methods

        /// <summary>
        /// Reached only through GetInstance, which is why a null location is rejected here.
        /// </summary>
        private LanguageManager(DirectoryInfo translationLocation)
        {
            if (translationLocation == null) throw new System.Exception("Internationalization requires Language Dictionary location.");

            TranslationLocation = translationLocation;
        }
        
        /// <summary>
        /// A null or missing file clears the selection, and the events fire with null. The new
        /// dictionary is assigned only after Read succeeds, so a file that fails to parse throws
        /// and leaves the previous selection in place.
        /// </summary>
        public void Select(FileInfo file)
        {
            if (file == null || !file.ReallyExists())
            {
                Dictionary = null;
                return;
            }

            var dictionary = new LanguageDictionary();
            dictionary.Read(file);
            dictionary.Information.File = file;
            Dictionary = dictionary;
        }

        /// <summary>
        /// A null argument is ignored. Information whose File is null, however, clears the
        /// selection through Select(FileInfo).
        /// </summary>
        public void Select(LanguageInformation languageInfo)
        {
            if (languageInfo == null) return;
            Select(languageInfo.File);
        }

        public void Clear()
        {
            Dictionary = null;
        }

        #endregion Manager Methods

        /// <summary>
        /// The checks run in this order: translation turned off returns null, an empty key returns
        /// "", and no selection returns the key itself. Otherwise the selected dictionary answers,
        /// which also falls back to the key.
        /// </summary>
        public string Lookup(string key)
        {
            if (!PerformTranslation)
                return null;

            if (key.IsNullOrReallyEmpty()) return "";
            if (Dictionary == null) return key;
            return Dictionary.Lookup(key);
        }
    }
}
