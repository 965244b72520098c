/*
 * Lets the user choose an existing participant and type a new name in four parts. Execute returns
 * the old Name together with the new name joined into one semicolon-separated string. OK stays
 * disabled until a participant is chosen and the last name has non-blank text. Both handlers check
 * that same condition, so it stays current whichever control changed last.
 */
using System;
using System.Text;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using EltaTo.Media.Generic;

namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgVParticipantRename.xaml
    /// </summary>
    public partial class DlgVParticipantRename : Window
    {
        /// <summary>
        /// Pair returned by Execute; its setters are private, so only the constructor fills it.
        /// </summary>
        public class Result
        {
            private string _oldName;
            public string OldName { get { return _oldName; } private set { _oldName = value; } }

            private string _newName;
            public string NewName { get { return _newName; } private set { _newName = value; } }

            public Result(string oldName, string newName)
            {
                OldName = oldName;
                NewName = newName;
            }
        }

        public DlgVParticipantRename()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public DlgVParticipantRename.Result Execute(ObservableCollection<Participant> items)
        {
            lstOldName.ItemsSource = items;
            lstOldName.DisplayMemberPath = "Display";
            if (ShowDialog() == true)
            {
                // Joins the trimmed fields as last;suffix;first;middle and always writes three
                // semicolons, even for empty parts. For example, last "Ash", suffix "II", first
                // "Ben" and an empty middle give "Ash;II;Ben;".
                StringBuilder strB = new StringBuilder();
                strB.Append(txtNewNameLast.Text.Trim()); strB.Append(";");
                strB.Append(txtNewNameSuffix.Text.Trim()); strB.Append(";");
                strB.Append(txtNewNameFirst.Text.Trim()); strB.Append(";");
                strB.Append(txtNewNameMiddle.Text.Trim());
                // OldName comes from the selected Participant's Name, not from the Display text
                // shown in the list.
                return new Result(((Participant)lstOldName.SelectedItem).Name, strB.ToString());
            }
            return null;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void lstOldName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnOK.IsEnabled = lstOldName.SelectedIndex > 0 && !string.IsNullOrWhiteSpace(txtNewNameLast.Text);
        }

        private void txtNewNameLast_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnOK.IsEnabled = lstOldName.SelectedIndex > 0 && !string.IsNullOrWhiteSpace(txtNewNameLast.Text);
        }
    }
}
