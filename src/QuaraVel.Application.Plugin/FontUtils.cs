using Autodesk.AutoCAD.DatabaseServices;

namespace QuaraVel.Application.Plugin
{
    public static class FontUtils
    {
        /// <summary>
        /// Typeface of the drawing's current text style; nothing is modified, so nothing is
        /// committed.
        /// </summary>
        public static string GetCurrentFont()
        {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var currentStyle = (TextStyleTableRecord)tr.GetObject(db.Textstyle, OpenMode.ForRead);
                return currentStyle.Font.TypeFace.ToString();
            }
        }
    }
}
