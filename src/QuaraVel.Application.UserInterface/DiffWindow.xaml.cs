/*
 * Shows two versions of a part side by side, one from the main database and one from the user
 * database, with each field's text diffed and coloured. The constructor runs every field pair
 * through one shared side-by-side diff builder. CompareTwoStrings writes the old and new halves of
 * each result into a pair of rich text boxes, WriteDiffLine picks which pieces of a line to write,
 * and AppendText adds each piece at the document end with a background chosen by its change type.
 * Escape closes the window.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using DiffPlex;
using DiffPlex.DiffBuilder;
using DiffPlex.DiffBuilder.Model;
using QuaraVel.Core.Entities;
using Brushes = System.Windows.Media.Brushes;

namespace QuaraVel.Application.UserInterface
{
    public partial class DiffWindow : Window, IDialog
    {
        /// <summary>
        /// Alpha 40 of 255 gives a faint tint, about 16% opaque, so text stays readable over
        /// deleted pieces.
        /// </summary>
        private readonly SolidColorBrush redBrush = new SolidColorBrush
                                                {
                                                    Color = Color.FromArgb(40, 255, 0, 0)
                                                };
        /// <summary>
        /// The same faint tint in green, used for inserted pieces.
        /// </summary>
        private readonly SolidColorBrush greenBrush = new SolidColorBrush
                                                     {
                                                         Color = Color.FromArgb(40, 0, 255, 0)
                                                     };

        public DiffWindow(Part partMainDB, Part partUserDB)
        {
            InitializeComponent();

            PreviewKeyDown += (s, e) =>
                {
                    if (e.Key == Key.Escape)
                        Close();
                };

            // Only the parts themselves are checked; null field values are turned into empty text
            // in CompareTwoStrings.
            if (partMainDB == null)
                throw new ArgumentNullException("partMainDB");
            if (partUserDB == null)
                throw new ArgumentNullException("partUserDB");

            // One builder serves all seven field comparisons; each call builds its own model.
            SideBySideDiffBuilder diffBuilder = new SideBySideDiffBuilder(new Differ());

            CompareTwoStrings(diffBuilder, partMainDB.ID_element, partUserDB.ID_element, rtbIdOld, rtbIdNew);
            CompareTwoStrings(diffBuilder, partMainDB.LongName, partUserDB.LongName, rtbLongNameOld, rtbLongNameNew);
            CompareTwoStrings(diffBuilder, partMainDB.Code, partUserDB.Code, rtbCodeOld, rtbCodeNew);
            CompareTwoStrings(diffBuilder, partMainDB.Supplier, partUserDB.Supplier, rtbSupplierOld, rtbSupplierNew);
            CompareTwoStrings(diffBuilder, partMainDB.Unit, partUserDB.Unit, rtbUnitOld, rtbUnitNew);
            // Weight is diffed as the text its ToString gives, not as a number.
            CompareTwoStrings(diffBuilder, partMainDB.Weight.ToString(), partUserDB.Weight.ToString(), rtbWeightOld, rtbWeightNew);
            CompareTwoStrings(diffBuilder, partMainDB.TargetHeaderName, partUserDB.TargetHeaderName, rtbHeadingOld, rtbHeadingNew);
        }

        /// <summary>
        /// Fills rtbOld from the diff's old side and rtbNew from its new side, after any content
        /// the boxes already hold.
        /// </summary>
        private void CompareTwoStrings(SideBySideDiffBuilder diffBuilder, string oldText, string newText,
                                      System.Windows.Controls.RichTextBox rtbOld, System.Windows.Controls.RichTextBox rtbNew)
        {
            // Null fields become empty strings so the diff builder always receives text.
            var model = diffBuilder.BuildDiffModel(oldText ?? string.Empty, newText ?? string.Empty);

            // No line break is inserted between appended lines.
            foreach (var line in model.OldText.Lines)
            {
                WriteDiffLine(line, rtbOld);
            }
            foreach (var line in model.NewText.Lines)
            {
                WriteDiffLine(line, rtbNew);
            }
        }

        /// <summary>
        /// Lines with null or empty text add nothing, so blank lines of a field are dropped.
        /// </summary>
        private void WriteDiffLine(DiffPiece line, System.Windows.Controls.RichTextBox textBox)
        {
            if (!string.IsNullOrEmpty(line.Text))
            {
                if (line.Type == ChangeType.Deleted ||
                    line.Type == ChangeType.Inserted ||
                    line.Type == ChangeType.Unchanged)
                {
                    // Simple case: if its a deleted, inserted or unmodified piece then just append the document as needed..
                    AppendText(textBox, line.Text, line.Type);
                }
                else if (line.Type == ChangeType.Modified)
                {
                    // The fun one: if its modified we need to append the SubPieces...
                    foreach (var character in line.SubPieces)
                    {
                        // We don't want to append ChangeType.Imaginary SubPieces because they are not on the left hand side, they would look weird...
                        if (character.Type != ChangeType.Imaginary)
                        {
                            // Each sub-piece gets its own background, so within a modified line
                            // only its deleted or inserted sub-pieces are tinted.
                            AppendText(textBox, character.Text, character.Type);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the text at the current end of the document and gives it a background by change
        /// type.
        /// </summary>
        private void AppendText(System.Windows.Controls.RichTextBox textBox, string text, ChangeType changeType)
        {
            var range = new TextRange(textBox.Document.ContentEnd, textBox.Document.ContentEnd) {Text = text};

            switch (changeType)
            {
                // Unchanged, imaginary and modified pieces get a transparent background; any other
                // change type leaves the background unset.
                case ChangeType.Unchanged:
                    range.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Transparent);
                    break;
                case ChangeType.Deleted:
                    range.ApplyPropertyValue(TextElement.BackgroundProperty, redBrush);
                    break;
                case ChangeType.Inserted:
                    range.ApplyPropertyValue(TextElement.BackgroundProperty, greenBrush);
                    break;
                case ChangeType.Imaginary:
                    range.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Transparent);
                    break;
                case ChangeType.Modified:
                    range.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Transparent);
                    break;
            }
        }
    }
}
