/*
 * Shows a modal dialog that lists the available interface languages and lets the user pick one,
 * export a template of every translatable key, or import a language file. Execute records the
 * window types to scan, fills the list through DisplayLanguage and shows the dialog. Export passes
 * this dialog's own type plus those window types to InternationalizationTool.CreateDictionary and
 * writes the result as XML. Import copies a file into the LanguageManager's translation folder and
 * rebuilds the list. OK raises the preview event, makes LanguageManager select the language, then
 * raises the selected event, all against the shared LanguageManager singleton.
 */
using System;
using System.Collections.Generic;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;

using Alvotor.Utilities.Extensions;
using Alvotor.Utilities.Internationalization;

namespace Alvotor.WPF.Internationalization
{
    /// <summary>
    /// Interaction logic for DlgInterfaceLanguage.xaml
    /// </summary>
    public partial class DlgInterfaceLanguage : Window, IInternationalizable
    {
        /// <summary>
        /// Set to false right after InitializeComponent, so it is true only while the XAML content
        /// is being built.
        /// </summary>
        private bool Initializing = true;


        /// <summary>
        /// Passed unchanged to CreateDictionary when a template is exported; it stays null unless a
        /// caller sets it.
        /// </summary>
        private string _modificationFormat;

        /// <summary>
        /// Set by Execute and read only by the export handler, which adds these types after this
        /// dialog's own type.
        /// </summary>
        private List<Type> _windowTypes = new List<Type>();

        public DlgInterfaceLanguage()
        {
            this.InitializeComponent();
            this.Initializing = false;
        }

        #region L

        /// <summary>
        /// Returns the localized text (found in the language dictionary) associated to the given text.
        /// </summary>
        /// <param name="key">Name of the element for which the localized text is to be found.</param>
        /// <returns>String found in the language dictionary associated to the given text.</returns>
        public string L(string key)
        {
            // Keys that IsNullOrReallyEmpty rejects give an empty string without consulting the
            // LanguageManager.
            if (key.IsNullOrReallyEmpty())
            {
                return "";
            }
            return LanguageManager.GetInstance().Lookup(key);
        }

        /// <summary>
        /// Returns the internationalization keys to be found in window.
        /// </summary>
        /// <returns>Internationalization keys</returns>
        public List<string> InternationalizationKeys()
        {
            // Collects the "L:" keys of this window's title and controls. The literal keys passed
            // to L in the handlers below are added after them, so an exported template also
            // contains the message box texts.
            List<string> allKeys = InternationalizationTool.WhatToTranslateInThisWindow(this);

            allKeys.Add("Language File");
            allKeys.Add("Success");
            allKeys.Add("Language Template saved to {0}");
            allKeys.Add("Warning");
            allKeys.Add("This language file already exists. Overwrite?");
            allKeys.Add("Error");
            allKeys.Add("Unable to save Language Template");
            allKeys.Add("Unable to import Language file");

            return allKeys;
        }

        #endregion


        public List<Type> WindowTypes
        {
            get { return _windowTypes; }
            private set { _windowTypes = value; }
        }

        public LanguageInformation Info
        {
            get
            {
                // Null when nothing is selected or the selected item is not a LanguageInformation.
                return this.lstLanguage.SelectedItem as LanguageInformation;
            }
        }

        public string ModificationFormat
        {
            get { return _modificationFormat; }
            set { _modificationFormat = value; }
        }


        public delegate void PreviewSelectedDelegate(LanguageInformation information);

        protected PreviewSelectedDelegate _onPreviewSelected;

        // Make it properly thread safe by adding locking
        protected object _eventLocker = new object();
        /// <summary>
        /// Shared by both events. It is rebuilt if the field has been set to null, so lock never
        /// gets a null object.
        /// </summary>
        protected object EventLocker
        {
            get
            {
                if (_eventLocker == null)
                {
                    _eventLocker = new object();
                }
                return _eventLocker;
            }
        }

        /// <summary>
        /// Called when preview of selected language
        /// </summary>
        public event PreviewSelectedDelegate OnPreviewSelected
        {
            add
            {
                lock (EventLocker)
                {
                    _onPreviewSelected += value;
                }
            }
            remove
            {
                lock (EventLocker)
                {
                    // Removing a null handler clears every subscriber, not just one.
                    if (value == null)
                    {
                        _onPreviewSelected = null;
                    }
                    else
                    {
                        _onPreviewSelected -= value;
                    }
                }
            }
        }


        /// <summary>
        /// Called when the user has selected one language.
        /// </summary>
        /// <param name="information">Information about the selected language.</param>
        protected virtual void NotifyOnPreviewSelected(LanguageInformation information)
        {
            PreviewSelectedDelegate evt;
            // Make it properly thread safe by adding locking
            lock (EventLocker)
            {
                // The delegate is copied under the lock and invoked outside it, so a handler that
                // adds or removes handlers does not block and only changes the next notification.
                evt = _onPreviewSelected;
            }
            if (evt != null)
            {
                evt(information);
            }
        }


        public delegate void SelectedDelegate(LanguageInformation information);

        protected SelectedDelegate _onSelected;

        /// <summary>
        /// Called when user has selected a language
        /// </summary>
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
                    {
                        _onSelected = null;
                    }
                    else
                    {
                        _onSelected -= value;
                    }
                }
            }
        }

        /// <summary>
        /// Called when the user has selected one language.
        /// </summary>
        /// <param name="information">Information about the selected language.</param>
        protected virtual void NotifyOnSelected(LanguageInformation information)
        {
            SelectedDelegate evt;
            // Make it properly thread safe by adding locking
            lock (EventLocker)
            {
                evt = _onSelected;
            }
            if (evt != null)
            {
                evt(information);
            }
        }



        /// <summary>
        /// Displays this dialog box to the user.
        /// </summary>
        /// <param name="windowTypes">Use this parameter to give a list of types of window in which you want to find which text should be internationalized.</param>
        /// <param name="currentLanguageFile">Current language file</param>
        /// <returns>The DialogResult</returns>
        public bool Execute(List<Type> windowTypes, FileInfo currentLanguageFile)
        {
            // Must be set before ShowDialog, because the export handler reads it while the dialog
            // is open.
            this.WindowTypes = windowTypes;

            // Without a file argument, DisplayLanguage falls back to the file of the current
            // dictionary.
            this.DisplayLanguage(currentLanguageFile);

            var result = this.ShowDialog();
            // ShowDialog returns a nullable bool; both null and false give false, so only a true
            // DialogResult from OK counts as success.
            return result.HasValue && result.Value;
        }



        #region Events Management
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InternationalizationTool.TranslateWindow(this, LanguageManager.GetInstance());

            // When translation is switched off, as CreateDictionary does while it builds a
            // template, the window still gets translated above but is not focused.
            if (!LanguageManager.GetInstance().PerformTranslation)
            {
                return;
            }

            this.lstLanguage.Focus();
        }

        private void btnLanguageExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = "NewLanguage";
            saveFileDialog.DefaultExt = ".xml";
            // The label in the filter is localized; the *.xml pattern stays literal.
            saveFileDialog.Filter = L("Language File") + " (.xml)|*.xml";

            Nullable<bool> result = saveFileDialog.ShowDialog();

            // Process save file dialog box results 
            if (result.HasValue && result.Value == true)
            {
                Busy(true);

                List<Type> types = new List<Type>();
                // This dialog's type comes first so its own keys, including the message texts,
                // head the template.
                types.Add(typeof(DlgInterfaceLanguage));
                foreach (Type t in this.WindowTypes)
                {
                    types.Add(t);
                }

                try
                {
                    // No extra IInternationalizable objects are passed. CreateDictionary opens
                    // each type as a window and gathers its keys when that window loads.
                    LanguageDictionary dictionary = InternationalizationTool.CreateDictionary(LanguageManager.GetInstance(),
                        types, null, this.ModificationFormat);
                    FileInfo file = new FileInfo(saveFileDialog.FileName);
                    dictionary.Write(file);

                    MessageBox.Show(
                        string.Format(L("Language Template saved to {0}"), file.FullName),
                        L("Success"), MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception)
                {
                    // Any failure while building or writing gives the same generic message, and
                    // Busy(false) below still runs, so the main grid comes back.
                    MessageBox.Show(L("Unable to save Language Template"), L("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                Busy(false);
            }
        }

        private void btnLanguageImport_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".xml";
            openFileDialog.Filter = L("Language File") + " (.xml)|*.xml";

            Nullable<bool> result = openFileDialog.ShowDialog();

            if (result.HasValue && result.Value == true)
            {
                FileInfo sourceFile = new FileInfo(openFileDialog.FileName);
                // The target name is the source file's NameWithoutExtension plus ".xml", placed in
                // the LanguageManager's TranslationLocation.
                FileInfo destinationFile = LanguageManager.GetInstance().TranslationLocation.GetFileInfo(sourceFile.NameWithoutExtension() + ".xml");

                if (destinationFile.ReallyExists())
                {
                    // Only an explicit No cancels the import; Yes goes on to overwrite.
                    if (MessageBox.Show(L("This language file already exists. Overwrite?"), L("Warning"), MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                try
                {
                    // Overwrite is true because an existing file was either confirmed above or
                    // absent.
                    File.Copy(sourceFile.FullName, destinationFile.FullName, true);
                    // Rebuilt without a file, so the selection returns to the current dictionary's
                    // language or Default, not to the imported file.
                    DisplayLanguage();
                }
                catch (Exception)
                {
                    MessageBox.Show(L("Unable to import Language file"), L("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // With no selection the click does nothing and the dialog stays open.
            if (this.Info == null)
            {
                return;
            }

            try
            {
                // Preview handlers run before the switch. If Select throws, they have already run,
                // OnSelected is not raised and the dialog stays open, showing the exception
                // message.
                this.NotifyOnPreviewSelected(this.Info);
                LanguageManager.GetInstance().Select(this.Info);
                this.NotifyOnSelected(this.Info);

                // Setting DialogResult closes the modal dialog and makes Execute return true.
                this.DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, L("Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        #endregion


        #region Language Management
        private void DisplayLanguage(FileInfo file = null)
        {
            this.lstLanguage.Items.Clear();
            // A missing file argument is replaced by the file of the current dictionary, if there
            // is one, so that language is preselected.
            if (file == null &&
                LanguageManager.GetInstance().Dictionary != null &&
                LanguageManager.GetInstance().Dictionary.Information != null)
            {
                file = LanguageManager.GetInstance().Dictionary.Information.File;
            }

            // The built-in Default entry has LCID 0 and no file. It is always listed first and
            // selected until a file match is found.
            LanguageInformation defaultInformation = new LanguageInformation()
            {
                Name = "Default",
                LCID = 0,
                File = null
            };
            this.lstLanguage.Items.Add(defaultInformation);
            this.lstLanguage.SelectedItem = defaultInformation;

            List<LanguageInformation> availableLanguages = LanguageManager.GetInstance().GetAvailableLanguages(false);
            foreach (LanguageInformation information in availableLanguages)
            {
                this.lstLanguage.Items.Add(information);
                if (file != null && information.File != null &&
                    file.FullName.Equals(information.File.FullName, StringComparison.OrdinalIgnoreCase))
                {
                    this.lstLanguage.SelectedItem = information;
                }
            }

            // Keeps a selection in place even if the list changed it while items were being added.
            if (this.lstLanguage.SelectedItem == null)
            {
                this.lstLanguage.SelectedItem = defaultInformation;
            }
        }
        #endregion


        /// <summary>
        /// Swaps the two grids: while busy, only the busy grid is visible; otherwise only the main
        /// grid is.
        /// </summary>
        private void Busy(bool isBusy = true)
        {
            if (isBusy)
            {
                this.gridBusy.Visibility = Visibility.Visible;
                this.gridMain.Visibility = Visibility.Hidden;
            }
            else
            {
                this.gridBusy.Visibility = Visibility.Hidden;
                this.gridMain.Visibility = Visibility.Visible;
            }
        }
    }
}
