/*
 * Appends text to a RichTextBox from any thread by running the append on the box's own Dispatcher.
 */
using System;
using System.Windows.Controls;

namespace Alvotor.WPF.RichText {
    public static class RichTextBoxThreadHelper {
        delegate void UpdateRichTextBoxCallback(RichTextBox re, String message);

        private static void AppendRichTextBox(RichTextBox re, String message) {
            if (re == null) return;
            re.AppendText(message);
        }

        public static void AppendLog(RichTextBox re, String message) {
            if (re == null) return;
            // Invoke is synchronous, so the calling thread waits until the text has been appended.
            re.Dispatcher.Invoke(new UpdateRichTextBoxCallback(AppendRichTextBox), re, message);
        }

    }
}
