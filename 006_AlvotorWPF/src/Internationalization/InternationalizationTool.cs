using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Alvotor.Utilities.Extensions;
using Alvotor.Utilities.Internationalization;

namespace Alvotor.WPF.Internationalization
{
    public static class InternationalizationTool
    {
        #region Extract and Inject

        /// <summary>
        /// Extracts the text from a Dependency Object
        /// </summary>
        /// <param name="depObj">Dependency Object</param>
        public static String ExtractText(DependencyObject depObj)
        {
            if (depObj is Button)
            {
                Button button = (depObj as Button);
                if (button.Content is string)
                {
                    return (button.Content.ToString());
                }
            }

            if (depObj is CheckBox)
            {
                CheckBox checkBox = (depObj as CheckBox);
                if (checkBox.Content is string)
                {
                    return (checkBox.Content.ToString());
                }
            }

            if (depObj is ComboBoxItem)
            {
                ComboBoxItem comboBoxItem = (depObj as ComboBoxItem);
                if (comboBoxItem.Content is string)
                {
                    return (comboBoxItem.Content.ToString());
                }
            }

            if (depObj is Label)
            {
                Label label = (depObj as Label);
                if (label.Content is string)
                {
                    return (label.Content.ToString());
                }
            }

            if (depObj is RadioButton)
            {
                RadioButton radioButton = (depObj as RadioButton);
                if (radioButton.Content is string)
                {
                    return (radioButton.Content.ToString());
                }
            }

            if (depObj is GridViewColumnHeader)
            {
                GridViewColumnHeader gridViewColumnHeader = (depObj as GridViewColumnHeader);
                if (gridViewColumnHeader.Content is string)
                {
                    return (gridViewColumnHeader.Content.ToString());
                }
            }

            if (depObj is MenuItem)
            {
                MenuItem menuItem = (depObj as MenuItem);
                if (menuItem.Header is string)
                {
                    return (menuItem.Header.ToString());
                }
            }

            if (depObj is TabItem)
            {
                TabItem tabItem = (depObj as TabItem);
                if (tabItem.Header is string)
                {
                    return (tabItem.Header.ToString());
                }
            }

            if (depObj is GridViewColumn)
            {
                GridViewColumn gridViewColumn = (depObj as GridViewColumn);

                if (gridViewColumn.Header is string)
                {
                    return (gridViewColumn.Header.ToString());
                }
                else if (gridViewColumn.Header is GridViewColumnHeader)
                {
                    GridViewColumnHeader gridViewColumnHeader = (gridViewColumn.Header as GridViewColumnHeader);
                    if (gridViewColumnHeader.Content is string)
                    {
                        return (gridViewColumnHeader.Content.ToString());
                    }
                }
            }

            if (depObj is TextBlock)
            {
                TextBlock textBlock = (depObj as TextBlock);
                return (textBlock.Text);
            }

            if (depObj is TextBox)
            {
                TextBox textBox = (depObj as TextBox);
                return (textBox.Text);
            }

            return (null);
        }


        /// <summary>
        /// Injects the text into a Dependency Object
        /// </summary>
        /// <param name="depObj">Dependency Object</param>
        /// <param name="text">Text to inject</param>
        public static void InjectText(DependencyObject depObj, string text)
        {
            if (text == null)
            {
                return;
            }

            if (depObj is Button)
            {
                ((Button)depObj).Content = (object)text;
            }

            if (depObj is CheckBox)
            {
                ((CheckBox)depObj).Content = (object)text;
            }

            if (depObj is ComboBoxItem)
            {
                ((ComboBoxItem)depObj).Content = (object)text;
            }

            if (depObj is Label)
            {
                ((Label)depObj).Content = (object)text;
            }

            if (depObj is RadioButton)
            {
                ((RadioButton)depObj).Content = (object)text;
            }

            if (depObj is GridViewColumnHeader)
            {
                ((GridViewColumnHeader)depObj).Content = (object)text;
            }

            if (depObj is MenuItem)
            {
                ((MenuItem)depObj).Header = (object)text;
            }

            if (depObj is TabItem)
            {
                ((TabItem)depObj).Header = (object)text;
            }

            if (depObj is GridViewColumn)
            {
                GridViewColumn col = (depObj as GridViewColumn);
                if (col.Header is GridViewColumnHeader)
                {
                    ((GridViewColumnHeader)col.Header).Content = (object)text;
                }
                else
                {
                    ((GridViewColumn)depObj).Header = (object)text;
                }
            }

            if (depObj is TextBlock)
            {
                ((TextBlock)depObj).Text = text;
            }

            if (depObj is TextBox)
            {
                ((TextBox)depObj).Text = text;
            }
        }

        #endregion


        private static IEnumerable<DependencyObject> FindLogicalChildren(DependencyObject depObj)
        {
            if (depObj != null)
            {
                foreach (object child in System.Windows.LogicalTreeHelper.GetChildren(depObj))
                {
                    // Check whether this DependencyObject is not null (i.e: is an actual control)
                    if (child is DependencyObject)
                    {
                        DependencyObject d = (DependencyObject)child;
                        if (d != null)
                        {
                            yield return d;
                        }

                        // Recursive statement that makes web of the tree
                        foreach (DependencyObject c in FindLogicalChildren(d))
                        {
                            yield return c;
                        }

                        FrameworkElement fd = (child as FrameworkElement);
                        if (fd != null && fd.ContextMenu != null)
                        {
                            foreach (DependencyObject menu in FindLogicalChildren(fd.ContextMenu))
                            {
                                yield return menu;
                            }
                        }

                        FrameworkContentElement fcd = (child as FrameworkContentElement);
                        if (fcd != null && fcd.ContextMenu != null)
                        {
                            foreach (DependencyObject menu in FindLogicalChildren(fcd.ContextMenu))
                            {
                                yield return menu;
                            }
                        }

                        // Check for specific elements with Column
                        System.Windows.Controls.ListView list = (child as System.Windows.Controls.ListView);
                        if (list != null &&
                            list.View != null &&
                            list.View is GridView)
                        {
                            foreach (DependencyObject col in ((GridView)list.View).Columns)
                            {
                                yield return col;
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Translates all the text labels in a Window.
        /// </summary>
        /// <param name="window">Window to translate.</param>
        /// <param name="lm">Language manager instance to be used.</param>
        /// <returns>Information used to return to initial language.</returns>
        public static DeTranslateInfo TranslateWindow(Window window, LanguageManager lm)
        {
            DeTranslateInfo info = new DeTranslateInfo();

            if (window == null)
            {
                return info;
            }

            // Translate the title first, if any
            if (window.Title.StartsWith("L:"))
            {
                info.Title = window.Title;

                // Remove the L: from the text because this is not needed for the token/window key
                string textKey = window.Title.Substring(2);

                // Find the translation, if available
                string textTranslation = null;
                if (lm != null)
                {
                    textTranslation = lm.Lookup(textKey);
                }
                if (!textTranslation.IsNullOrReallyEmpty())
                {
                    window.Title = textTranslation;
                }
            }

            // Translate all the other concerned dependency objects
            foreach (DependencyObject depObj in InternationalizationTool.FindLogicalChildren(window))
            {
                string s = InternationalizationTool.ExtractText(depObj);
                if (s != null && s.StartsWith("L:"))
                {
                    info.Add(depObj, s);

                    // Remove the L: from the text because this is not needed for the token/window key
                    string textKey = s.SafeSubstring("L:".Length, "");

                    // Find the translation, if available
                    string textTranslation = null;
                    if (lm != null)
                    {
                        textTranslation = lm.Lookup(textKey);
                    }
                    if (!textTranslation.IsNullOrReallyEmpty())
                    {
                        InternationalizationTool.InjectText(depObj, textTranslation);
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Restores the original text labels of a Window.
        /// </summary>
        /// <param name="window">Window to restore.</param>
        /// <param name="info">Used to return to initial window language</param>
        public static void UntranslateWindow(Window window, DeTranslateInfo info)
        {
            if (window == null)
            {
                return;
            }

            if (info == null)
            {
                return;
            }

            if (!info.Title.IsNullOrReallyEmpty())
            {
                window.Title = info.Title;
            }

            foreach (DependencyObject depObj in InternationalizationTool.FindLogicalChildren(window))
            {
                if (info.Objects.ContainsKey(depObj))
                {
                    InternationalizationTool.InjectText(depObj, info.Objects[depObj]);
                }
            }
        }


        /// <summary>
        /// Returns all the keys that could be found in the given Window
        /// </summary>
        /// <param name="window">Window to analyze.</param>
        /// <returns>All the keys that could be found in the given Window.</returns>
        public static List<string> WhatToTranslateInThisWindow(Window window)
        {
            if (window == null)
            {
                return null;
            }

            List<string> allKeys = new List<string>();

            // Translate the title first, if any
            if (window.Title.StartsWith("L:"))
            {
                // Remove the L: from the text because this is not needed for the token/window key
                allKeys.Add(window.Title.Substring(2));
            }

            // Translate all the other concerned dependency objects
            foreach (DependencyObject depObj in InternationalizationTool.FindLogicalChildren(window))
            {
                string s = InternationalizationTool.ExtractText(depObj);
                if (s != null && s.StartsWith("L:"))
                {
                    // Remove the L: from the text because this is not needed for the token/window key
                    allKeys.Add(s.SafeSubstring("L:".Length, ""));
                }
            }

            return allKeys;
        }

        /// <summary>
        /// Creates a dictionary from all the types that can be identified as derived from Window as well as from any internationalizable object.
        /// Found as derived from Window their windows are opened and you still have to close them from your application Window_Loaded handler.
        /// </summary>
        /// <param name="lm">Language manager instance to be used.</param>
        /// <param name="types">List of window types to analyse.</param>
        /// <param name="internationalizable">List of internationalizable objects independent of a Window or already Windows loaded.</param>
        /// <param name="modificationFormat">Modification format.</param>
        /// <returns>Newly created LanguageDictionary</returns>
        public static LanguageDictionary CreateDictionary(LanguageManager lm, List<Type> types, List<IInternationalizable> internationalizable, string modificationFormat=null)
        {
            List<string> allKeys = new List<string>();

            if (lm != null)
            {
                lm.PerformTranslation = false;
            }

            if (types != null)
            {
                //
                // Windows might create messy problems and dysfunctioning
                // But there is no other POSSIBLE way to get into the
                // Private Lists and Variables
                //
                foreach (Type type in types)
                {
                    Window wdw = (Window)Activator.CreateInstance(type, true);
                    wdw.Width = 0;
                    wdw.Height = 0;
                    wdw.WindowStyle = WindowStyle.None;
                    wdw.ShowInTaskbar = false;
                    wdw.ShowActivated = false;
                    wdw.Loaded += delegate(object sender2, RoutedEventArgs e2)
                    {
                        if (wdw is IInternationalizable)
                        {
                            allKeys.AddRange(((IInternationalizable)wdw).InternationalizationKeys());
                        }
                        ((Window)sender2).Close();
                    };
                    wdw.Show();
                }
            }

            //
            // Get the internationalization keys for the other non-window classes
            //
            if (internationalizable != null)
            {
                foreach (IInternationalizable i in internationalizable)
                {
                    allKeys.AddRange(i.InternationalizationKeys());
                }
            }

            if (lm != null)
            {
                lm.PerformTranslation = true;
            }

            //
            // Build the translation file
            //
            LanguageDictionary dictionary = new LanguageDictionary(new LanguageInformation()
            {
                Name = "NewLanguage",
                LCID = 0,
                File = null
            }, allKeys, modificationFormat);

            return dictionary;
        }
    }
}
