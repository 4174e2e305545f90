using System;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;

namespace QuaraVel.Infrastructure.FileIO
{
    /// <summary>
    /// Provides a set of static methods that extend the 
    /// <see cref="DocumentFormat.OpenXml.Wordprocessing.Run" />
    /// </summary>
    public static class OpenXmlExtensions
    {
        /// <summary>
        /// Makes the run bold.
        /// </summary>
        /// <param name="run">The run to format.</param>
        public static void SetBold(this Run run)
        {
            // Assigning through the typed property places the new properties first in the run,
            // ahead of any text children it already holds.
            if (run.RunProperties == null)
                run.RunProperties = new RunProperties();

            var bold = run.RunProperties.Bold;
            if (bold == null)
            {
                // Setting Val explicitly writes true rather than relying on an absent value
                // meaning on.
                bold = new Bold { Val = OnOffValue.FromBoolean(true) };
                run.RunProperties.Bold = bold;
            }
            else
            {
                // An existing Bold that was turned off is switched back on instead of adding a
                // second Bold element.
                bold.Val = OnOffValue.FromBoolean(true);
            }
        }

        /// <summary>
        /// Underlines the run with a single line.
        /// </summary>
        /// <param name="run">The run to format.</param>
        public static void SetUnderline(this Run run)
        {
            if (run.RunProperties == null)
                run.RunProperties = new RunProperties();

            // Reusing the existing Underline keeps one underline element per run, whatever style
            // it had before.
            var underline = run.RunProperties.Underline;
            if (underline == null)
            {
                underline = new Underline { Val = UnderlineValues.Single };
                run.RunProperties.Append(underline);
            }
            else
            {
                underline.Val = UnderlineValues.Single;
            }
        }
    }
}
