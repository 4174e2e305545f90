/*
 * Maps any requested typeface onto one of four Liberation Serif font files, then loads the chosen
 * file's bytes from the Fonts subfolder of the resources folder. ResolveTypeface encodes the
 * result as "family#file", and GetFont relies on that format.
 */
using System.IO;
using PdfSharpCore.Fonts;

namespace QuaraVel.Infrastructure.FileIO
{
    public class PdfFontResolver : IFontResolver
    {
        private readonly string resourcesFolder;

        public PdfFontResolver(string resourcesFolder)
        {
            this.resourcesFolder = resourcesFolder;
        }

        #region IFontResolver Members

        public string DefaultFontName => "Liberation Serif";

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            // Choose the font file for the specified typeface. 
            var fileName = "LiberationSerif-Regular.ttf";
            // Bold with italic is tested first so the combined style wins over either single flag;
            // familyName never changes the file chosen.
            if (isBold && isItalic)
                fileName = "LiberationSerif-BoldItalic.ttf";
            else if (isBold)
                fileName = "LiberationSerif-Bold.ttf";
            else if (isItalic)
                fileName = "LiberationSerif-Italic.ttf";


            return new FontResolverInfo($"{familyName}#{fileName}");
        }

        public byte[] GetFont(string faceName)
        {
            // Takes the text after the first '#', so a face name with no '#' throws
            // IndexOutOfRangeException here.
            var localPath = faceName.Split('#')[1];
            var fontPath = Path.Combine(resourcesFolder, "Fonts", localPath);

            return File.ReadAllBytes(fontPath);
        }

        #endregion
    }
}
