/*
 * Extension methods that make a Wordprocessing run bold or single-underlined. Each one first makes
 * sure the run has a RunProperties element, then either creates the formatting child or overwrites
 * the value of the one already there, so calling a method twice leaves the same result.
 */
using DocumentFormat.OpenXml.Wordprocessing;

namespace QuaraVel.Core.Utilities
{
    public static class OpenXmlExtensions
    {
        public static void SetBold(this Run run)
        {
            var runProperties = run.RunProperties;
            if (runProperties == null)
            {
                runProperties = new RunProperties();
                // Prepending keeps the run properties as the run's first child, where the
                // WordprocessingML schema places them ahead of the text.
                run.PrependChild(runProperties);
            }

            var boldProperties = runProperties.Bold;
            if (boldProperties == null)
            {
                boldProperties = new Bold {Val = true};
                runProperties.Bold = boldProperties;
            }
            else
            {
                // An existing Bold may carry Val = false, so it is forced to true rather than left
                // alone.
                boldProperties.Val = true;
            }
        }
        public static void SetUnderline(this Run run)
        {
            var runProperties = run.RunProperties;
            if (runProperties == null)
            {
                runProperties = new RunProperties();
                run.PrependChild(runProperties);
            }

            var underlineProperties = runProperties.Underline;
            if (underlineProperties == null)
            {
                underlineProperties = new Underline { Val = UnderlineValues.Single};
                runProperties.Append(underlineProperties);
            }
            else
            {
                underlineProperties.Val = UnderlineValues.Single;
            }
        }
    }
}
