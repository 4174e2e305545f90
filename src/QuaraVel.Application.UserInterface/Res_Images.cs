using System.Drawing;

namespace QuaraVel.Resources
{
    /// <summary>
    /// The About form's logo; babuchka.png is a blank placeholder for the original picture.
    /// </summary>
    internal static class Res_Images
    {
        internal static Bitmap babuchka =>
            new Bitmap(typeof(Res_Images).Assembly.GetManifestResourceStream("QuaraVel.Application.UserInterface.babuchka.png"));
    }
}
