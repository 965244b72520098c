/*
 * Holds a title and a map from dependency objects to an original string value for each. Add
 * inserts or overwrites, so each object keeps only its latest value. Objects exposes the live
 * dictionary, so changes made through it affect later Add calls.
 */
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace Alvotor.WPF.Internationalization
{
    // ----------------------------------------------------------------------------------------------
    public class DeTranslateInfo
    {
        #region Public propert(ies)
        // ------------------------------------------------------------------------------------------
        private string _title;
        /// <summary>
        /// Title is independent of Add and of the map.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }


        /// <summary>
        /// Dictionary of depency object (Windows, ...) and the associated
        /// original Title
        /// </summary>
        public Dictionary<DependencyObject, string> Objects
        {
            get { return _objects; }
        }

        public void Add(DependencyObject depObj, string originalValue)
        {
            // A null object is ignored, because a Dictionary key cannot be null.
            if (depObj == null)
                return;
            // An existing key is overwritten, so adding the same window twice keeps the second
            // value.
            if (_objects.ContainsKey(depObj))
                _objects[depObj] = originalValue;
            else
                _objects.Add(depObj, originalValue);
        }
        // ------------------------------------------------------------------------------------------
        #endregion

        #region Private fields(s)
        // ------------------------------------------------------------------------------------------
        private Dictionary<DependencyObject, string> _objects = new Dictionary<DependencyObject, string>();
        // ------------------------------------------------------------------------------------------
        #endregion
    }
    // ----------------------------------------------------------------------------------------------
}
