/*
 * Applies a font family, size or foreground color to a RichTextBox at the caret or over its
 * selection, and all three methods follow the same pattern. A non-empty selection is formatted
 * directly through a TextRange. An empty selection outside any paragraph gets a new formatted
 * paragraph appended to the document. Inside a top-level paragraph, an empty Run carrying the
 * property is inserted at the caret and the caret is moved into it, so the next typed text takes
 * that formatting. Each call ends by focusing the box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;


namespace Alvotor.WPF.RichText {
    public static class RichTextBoxEditingTools {
        public static void SetFontName(RichTextBox richTextBox, String value) {
            if (richTextBox == null) return;
            // Blank or whitespace names are ignored, so no FontFamily is ever built from them.
            if (String.IsNullOrWhiteSpace(value)) return;
            if (richTextBox.Selection != null) {
                if (richTextBox.Selection.IsEmpty) {
                    // With no paragraph at the caret, for example in an empty document, the new
                    // paragraph is added at the end of Blocks and carries the font for text typed
                    // into it.
                    if (richTextBox.Selection.Start.Paragraph == null) {
                        Paragraph p = new Paragraph();
                        p.FontFamily = new FontFamily(value);
                        richTextBox.Document.Blocks.Add(p);
                    } else {
                        TextPointer curCaret = richTextBox.CaretPosition;
                        // Only top-level blocks are searched. A caret inside a list or table
                        // matches the enclosing List or Table, which fails the Paragraph test
                        // below, so nothing is inserted.
                        Block block = richTextBox.Document.Blocks.Where(x => (x.ContentStart.CompareTo(curCaret) <= 0)
                                                                          && (x.ContentEnd.CompareTo(curCaret) >= 0)).FirstOrDefault();
                        if (block is Paragraph) {
                            Run r = new Run(String.Empty, curCaret);
                            r.FontFamily = new FontFamily(value);
                            // Moving the caret into the empty Run makes the next typed characters
                            // land inside it instead of taking the surrounding formatting.
                            richTextBox.CaretPosition = r.ContentStart;
                        }
                    }
                } else {
                    TextRange txtRange = new TextRange(richTextBox.Selection.Start, richTextBox.Selection.End);
                    txtRange.ApplyPropertyValue(TextElement.FontFamilyProperty, value);
                }
            }
            // Focus goes back to the box, for example after a toolbar button took it, so typing
            // can continue at the caret.
            richTextBox.Focus();
        }


        public static void SetFontSize(RichTextBox richTextBox, double value) {
            if (richTextBox == null) return;
            // Sizes below 6 are rejected: 5.5 returns with no change, while 6 is applied.
            if (value < 6) return;
            if (richTextBox.Selection != null) {
                if (richTextBox.Selection.IsEmpty) {
                    if (richTextBox.Selection.Start.Paragraph == null) {
                        Paragraph p = new Paragraph();
                        p.FontSize = value;
                        richTextBox.Document.Blocks.Add(p);
                    } else {
                        TextPointer curCaret = richTextBox.CaretPosition;
                        Block block = richTextBox.Document.Blocks.Where(x => (x.ContentStart.CompareTo(curCaret) <= 0)
                                                                          && (x.ContentEnd.CompareTo(curCaret) >= 0)).FirstOrDefault();
                        if (block is Paragraph) {
                            Run r = new Run(String.Empty, curCaret);
                            r.FontSize = value;
                            richTextBox.CaretPosition = r.ContentStart;
                        }
                    }
                } else {
                    TextRange txtRange = new TextRange(richTextBox.Selection.Start, richTextBox.Selection.End);
                    txtRange.ApplyPropertyValue(TextElement.FontSizeProperty, value);
                }
            }
            richTextBox.Focus();
        }


        public static void SetFontColor(RichTextBox richTextBox, Color value) {
            if (richTextBox == null) return;
            if (richTextBox.Selection != null) {
                if (richTextBox.Selection.IsEmpty) {
                    if (richTextBox.Selection.Start.Paragraph == null) {
                        Paragraph p = new Paragraph();
                        p.Foreground = new SolidColorBrush(value);
                        richTextBox.Document.Blocks.Add(p);
                    } else {
                        TextPointer curCaret = richTextBox.CaretPosition;
                        Block block = richTextBox.Document.Blocks.Where(x => (x.ContentStart.CompareTo(curCaret) <= 0)
                                                                          && (x.ContentEnd.CompareTo(curCaret) >= 0)).FirstOrDefault();
                        if (block is Paragraph) {
                            Run r = new Run(String.Empty, curCaret);
                            r.Foreground = new SolidColorBrush(value);
                            richTextBox.CaretPosition = r.ContentStart;
                        }
                    }
                } else {
                    TextRange txtRange = new TextRange(richTextBox.Selection.Start, richTextBox.Selection.End);
                    // The range gets a new SolidColorBrush built from the color, matching the
                    // brush used on the caret path.
                    txtRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(value));
                }
            }
            richTextBox.Focus();
        }
    }
}
