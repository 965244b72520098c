/*
 * A modal editor for an ordered list of participants, each tagged with a kind. Execute copies the
 * caller's entries into an observable collection that the list view shows, then opens the dialog.
 * On OK it returns a new list numbered from 1 in display order, and on cancel it returns null.
 * Entries come either from a source list of existing participants or from a name built out of four
 * text boxes. Both of those paths, and the kind submenu, go through the same duplicate check
 * (equal participant and same kind). The toolbar buttons and the context menu reorder or remove
 * the selected rows in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using EltaTo.DRADEREX.MediaManager.UI.Tools;
using EltaTo.Media.Generic;


namespace EltaTo.DRADEREX.MediaManager.UI.Video.Dialogs
{
    /// <summary>
    /// Interaction logic for DlgEditVParticipantList.xaml
    /// </summary>
    public partial class DlgEditVParticipantList: Window
    {
        /// <summary>
        /// This is the only working store for the edited rows; every handler changes it and the
        /// list view follows through collection change notifications. Execute reads it back after
        /// the dialog closes.
        /// </summary>
        private ObservableCollection<ParticipantInSomething> _items =
            new ObservableCollection<ParticipantInSomething>();

        public DlgEditVParticipantList()
        {
            InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // The collection is bound before Execute fills it, so rows added there appear in the
            // view as they are added.
            this.lvItems.ItemsSource = _items;

            // The toolbar buttons reuse the context-menu handlers, so both act identically on the
            // current selection.
            this.btnUp.Click += (sender, e) => this.puUp_Click(sender, e);
            this.btnDown.Click += (sender, e) => this.puDown_Click(sender, e);
            this.btnRemove.Click += (sender, e) => this.puRemove_Click(sender, e);

            // button click repeats, just like you'd imagine a spin button should do.

            new Alvotor.WPF.SpinButton.ArrowButtonFunctionality(
                this.btnUp, Alvotor.WPF.SpinButton.SpinDirection.Increase);
            new Alvotor.WPF.SpinButton.ArrowButtonFunctionality(
                this.btnDown, Alvotor.WPF.SpinButton.SpinDirection.Decrease);

            var gridView = (System.Windows.Controls.GridView)lvItems.View;

            // Columns are found by header name; if a column is not found, the binding declared in
            // XAML is left as it is. The Kind column shows converted text rather than the raw enum
            // value.
            var column = ListViewTool.GetColumn(this.lvItems, "Kind");
            if (column != null)
                column.DisplayMemberBinding = new System.Windows.Data.Binding("Kind")
                {
                    Converter = new ValueConverters.ParticipantKindToStringConverter()
                };

            // Binds through the nested Part object to its Display text.
            column = ListViewTool.GetColumn(this.lvItems, "Participant");
            if (column != null)
                column.DisplayMemberBinding = new System.Windows.Data.Binding("Part.Display");
        }

        /* ********************************************************************* Public Methods */

        public List<ParticipantInSomething> Execute(
            List<ParticipantInSomething> items,
            ObservableCollection<Participant> source)
        {
            // A null list starts the editor empty.
            if (items != null)
                foreach (var item in items)
                    _items.Add(item);

            // lstItem position 0 is treated as "no choice" by btnAdd_Click and
            // lstItem_SelectionChanged, so the first source element can never be added.
            this.lstItem.ItemsSource = source;
            this.lstItem.DisplayMemberPath = "Display";

            if (ShowDialog() == true)
            {
                // The original indexes are discarded. For example, three rows reordered to C, A, B
                // come back as C=1, A=2, B=3, each rebuilt from its Part.Name.
                var result = new List<ParticipantInSomething>();
                int index = 1;
                foreach (var item in _items)
                    result.Add(new ParticipantInSomething(
                        index++, item.Kind, item.Part.Name));
                return result;
            }

            // Null on cancel or close lets the caller tell "unchanged" apart from an empty list.
            return null;
        }

        /* ********************************************************************* Private Methods */

        private ParticipantKind GetKind()
        {
            // Maps lstKind positions 0–5 to the kinds in this order. No selection (-1), or any
            // other index, gives Unknown, and btnAdd_Click and btnCreate_Click then use Unknown as
            // the kind.
            switch (this.lstKind.SelectedIndex)
            {
                case 0: return ParticipantKind.Actor;
                case 1: return ParticipantKind.Director;
                case 2: return ParticipantKind.Producer;
                case 3: return ParticipantKind.ExecutiveProducer;
                case 4: return ParticipantKind.Creator;
                case 5: return ParticipantKind.Writer;
            }
            return ParticipantKind.Unknown;
        }

        /// <summary>
        /// Scans every row without stopping early. It is true when any row has an equal Part and
        /// the same kind, so the same participant under a different kind is allowed.
        /// </summary>
        private bool WouldDuplicate(Participant participant, ParticipantKind kind)
        {
            bool result = false;
            foreach (var item in _items)
                if (item.Part.Equals(participant) && item.Kind == kind)
                    result = true;
            return result;
        }

        /// <summary>
        /// Shows the message and returns true on a duplicate; every caller aborts when it gets
        /// true.
        /// </summary>
        private bool WarnWouldDuplicate(Participant participant, ParticipantKind kind)
        {
            if (WouldDuplicate(participant, kind))
            {
                System.Windows.MessageBox.Show(
                    "Duplicate participants of the same \"kind\" are not allowed.",
                    "Unable to Add", 
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand);
                return true;
            }
            return false;
        }

        void popup_Opened(object sender, System.Windows.RoutedEventArgs e)
        {
            // The kind submenu edits a single row, so it needs exactly one selected row; move and
            // remove work on any non-empty selection.
            this.puKind.IsEnabled = this.lvItems.SelectedItems.Count == 1;

            this.puUp.IsEnabled = this.lvItems.SelectedItems.Count > 0;
            this.puDown.IsEnabled = this.lvItems.SelectedItems.Count > 0;
            this.puRemove.IsEnabled = this.lvItems.SelectedItems.Count > 0;
        }

        /// <summary>
        /// Returns null unless exactly one row is selected, so a multi-selection blocks kind
        /// editing and shows no check marks.
        /// </summary>
        private ParticipantInSomething GetSelectedParticipant()
        {
            if (lvItems == null)
                return null;

            if (lvItems.SelectedItems == null || lvItems.SelectedItems.Count != 1)
                return null;

            return lvItems.SelectedItem as ParticipantInSomething;
        }

        private void puKind_SubmenuOpened(object sender, System.Windows.RoutedEventArgs e)
        {
            // All check marks are cleared first, so with no single selection none stay checked
            // from an earlier opening.
            puKindActor.IsChecked = false;
            puKindDirector.IsChecked = false;
            puKindProducer.IsChecked = false;
            puKindExecProducer.IsChecked = false;
            puKindCreator.IsChecked = false;
            puKindWriter.IsChecked = false;

            var part = GetSelectedParticipant(); 
            if (part == null)
                return;

            puKindActor.IsChecked = part.Kind == ParticipantKind.Actor;
            puKindDirector.IsChecked = part.Kind == ParticipantKind.Director;
            puKindProducer.IsChecked = part.Kind == ParticipantKind.Producer;
            puKindExecProducer.IsChecked = part.Kind == ParticipantKind.ExecutiveProducer;
            puKindCreator.IsChecked = part.Kind == ParticipantKind.Creator;
            puKindWriter.IsChecked = part.Kind == ParticipantKind.Writer;
        }

        private void puKind_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var mi = sender as System.Windows.Controls.MenuItem;
            if (mi == null)
                return;

            // The kind is parsed from the menu item's header text, so the headers must be text
            // that ParticipantKindHelper.Parse accepts.
            var newKind = ParticipantKindHelper.Parse(mi.Header.ToString());

            var part = GetSelectedParticipant();
            if (part == null)
                return;

            // The check also counts the selected row itself, so choosing the kind the row already
            // has finds that row and shows the warning.
            if (WarnWouldDuplicate(part.Part, newKind))
                return;

            part.Kind = newKind;
            // The row is edited in place, so change notification is raised by hand to refresh the
            // Kind column.
            part.TriggerPropertyChanged("Kind");
        }

        private void puUp_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Scans top-down from index 1, and a selected row moves only when the row above is
            // unselected, so selected blocks stay together and a top row stays put. Example: with
            // A, B, C and B and C selected, i=1 gives B, A, C, then i=2 gives B, C, A.
            for (int i = 1; i < lvItems.Items.Count; i++)
                if (this.lvItems.SelectedItems.Contains(lvItems.Items[i])
                    && !this.lvItems.SelectedItems.Contains(lvItems.Items[i - 1]))
                    _items.Move(i, i - 1);
        }

        private void puDown_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This mirrors puUp_Click, scanning bottom-up from the second-to-last row so that
            // selected blocks move down together.
            for (int i = lvItems.Items.Count - 2; i >= 0; i--)
                if (this.lvItems.SelectedItems.Contains(lvItems.Items[i])
                    && !this.lvItems.SelectedItems.Contains(lvItems.Items[i + 1]))
                    _items.Move(i, i + 1);
        }

        private void puRemove_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Works backwards so that each RemoveAt does not shift the rows still to be visited.
            for (int i = lvItems.Items.Count - 1; i >= 0; i--)
                if (this.lvItems.SelectedItems.Contains(lvItems.Items[i]))
                    _items.RemoveAt(i);
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var kind = GetKind();
            // Rejects index 0 as well as no selection (-1), the same rule that enables btnAdd.
            if (this.lstItem.SelectedIndex <= 0)
                return;

            var part = this.lstItem.SelectedItem as Participant;
            if (part == null)
                return;

            if (WarnWouldDuplicate(part, kind))
                return;

            // Index 0 is only a placeholder, because Execute renumbers. The row is built from the
            // name rather than holding the source instance.
            _items.Add(new ParticipantInSomething(0, kind, part.Name));
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            var kind = GetKind();

            // Builds "last;suffix;first;middle" from trimmed parts, and empty parts keep their
            // separators. For example, last "Doe" and first "John" give "Doe;;John;".
            var nb = new StringBuilder();
            nb.Append(txtNewNameLast.Text.Trim());
            nb.Append(";");
            nb.Append(txtNewNameSuffix.Text.Trim());
            nb.Append(";");
            nb.Append(txtNewNameFirst.Text.Trim());
            nb.Append(";");
            nb.Append(txtNewNameMiddle.Text.Trim());

            var part = new EltaTo.Media.Generic.Participant(nb.ToString());

            // The new Participant counts as a duplicate only if Participant.Equals matches it to
            // an existing row.
            if (WarnWouldDuplicate(part, kind))
                return;

            _items.Add(new ParticipantInSomething(0, kind, part.Name));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
        
        private void lvItems_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Toolbar move and remove are enabled for any non-empty selection.
            this.btnUp.IsEnabled = this.lvItems.SelectedItems.Count > 0;
            this.btnDown.IsEnabled = this.lvItems.SelectedItems.Count > 0;
            this.btnRemove.IsEnabled = this.lvItems.SelectedItems.Count > 0;
        }

        private void lstItem_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Index 0 is excluded here too, matching the guard in btnAdd_Click.
            this.btnAdd.IsEnabled = this.lstItem.SelectedIndex > 0;
        }

        private void txtNewNameLast_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Create is allowed only while the last name has non-whitespace text. KeyUp repeats
            // the same rule.
            this.btnCreate.IsEnabled = !string.IsNullOrWhiteSpace(this.txtNewNameLast.Text);
        }

        private void txtNewNameLast_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            this.btnCreate.IsEnabled = !string.IsNullOrWhiteSpace(this.txtNewNameLast.Text);
        }
    }
}
