using Autodesk.AutoCAD.Runtime;
using Ninject;

namespace QuaraVel.Application.Plugin
{
    public partial class Commands
    {
        /// <summary>
        /// Shows the palette, or hides it when it is shown; the palette names this command.
        /// </summary>
        [CommandMethod("ESMT_SHOW_PALETTESET")]
        public void ShowPaletteSetCommand()
        {
            WrapMethod(() => Kernel.Get<PaletteSetManager>().TogglePaletteSet());
        }
    }
}
