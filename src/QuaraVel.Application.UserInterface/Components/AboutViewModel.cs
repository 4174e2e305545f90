/*
 * Carries the four texts the about box shows; nothing here is validated or computed.
 */
namespace QuaraVel.Application.UserInterface.Components
{
    public class AboutViewModel
    {
        public string AssemblyProduct { get; set; }

        public string AssemblyVersion { get; set; }

        public string CadName { get; set; }

        public string AssemblyCopyright { get; set; }
    }
}
