/*
 * Writes text to the command line of the active AutoCAD document and queues command strings for
 * it; every method returns without doing anything when no document is active.
 */
using Autodesk.AutoCAD.ApplicationServices;
using QuaraVel.Core.Entities;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuaraVel.Application.Plugin
{
    public class CadCommandLine : ICommandLine
    {
        private readonly PluginEnvironment pluginEnvironment;

        public CadCommandLine(PluginEnvironment pluginEnvironment)
        {
            this.pluginEnvironment = pluginEnvironment;
        }

        public void WriteMessage(string message)
        {
            if (AcadApp.DocumentManager.MdiActiveDocument == null) return;
            // Each message starts on a new line and is prefixed with the plugin's product name,
            // which WriteText leaves out.
            AcadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(string.Format("\n{0}: {1}", pluginEnvironment.AssemblyProduct, message));
        }

        public void WriteText(string message)
        {
            if (AcadApp.DocumentManager.MdiActiveDocument == null) return;
            AcadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(string.Format("\n{0}", message));
        }

        public void SendStringToExecute(string command)
        {
            var doc = AcadApp.DocumentManager.MdiActiveDocument;

            if (doc == null) return;

            const bool activate = false;
            const bool wrapUpInactiveDoc = false;
            const bool echoCommand = false;

            // The trailing space acts as Enter and ends the command string, which is queued
            // without activating the document, wrapping up an inactive one or echoing the command.
            doc.SendStringToExecute(command + " ", activate, wrapUpInactiveDoc, echoCommand);
        }
    }
}
