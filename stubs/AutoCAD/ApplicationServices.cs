// Stand-in for the CAD host (AutoCAD .NET API): application, documents and system variables. There is no window:
// one active document, alerts go to the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        private static readonly Dictionary<string, object> variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["CVPORT"] = (short)2, ["LUPREC"] = (short)4
        };
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static object GetSystemVariable(string name) => variables.TryGetValue(name, out var v) ? v : throw new Runtime.Exception(ErrorStatus.InvalidInput);
        /// <summary>No dialog here: the message goes to standard output.</summary>
        public static void ShowAlertDialog(string message) => Console.Out.WriteLine($"{Environment.NewLine}[Alert] {message}");
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public sealed class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;
        public int Count => documents.Count;
        public Document MdiActiveDocument
        {
            get => active;
            set { active = value; if (value != null) DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value)); }
        }
        public event DocumentCollectionEventHandler DocumentActivated;
        /// <summary>Never raised: the stand-in closes no document (the add-in subscribes to it all the same).</summary>
        public event DocumentCollectionEventHandler DocumentToBeDestroyed { add { } remove { } }

        /// <summary>A new drawing (from the template drawing when one is named), made the active document.</summary>
        public Document Add(string templateFileName)
        {
            var db = new Database(string.IsNullOrEmpty(templateFileName), false);
            if (!string.IsNullOrEmpty(templateFileName)) db.ReadDwgFile(templateFileName, FileShare.Read, true, "");
            return Activate(new Document(db, $"Drawing{documents.Count + 1}.dwg"));
        }

        /// <summary>Opens a drawing in the stand-in's text form, made the active document.</summary>
        public Document Open(string fileName)
        {
            var db = new Database(false, false);
            db.ReadDwgFile(fileName, FileShare.Read, true, "");
            return Activate(new Document(db, Path.GetFullPath(fileName)));
        }

        private Document Activate(Document d) { documents.Add(d); MdiActiveDocument = d; return d; }

        public IEnumerator GetEnumerator() => documents.GetEnumerator();
    }

    public sealed class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public sealed class Document
    {
        internal Document(Database db, string name) { Database = db; Name = name; Editor = new Editor(this); }
        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; private set; }
        public DocumentLock LockDocument() => new DocumentLock();
        /// <summary>Queued for the command line: it runs after the current command, as if typed (a space ends a word; ^C is dropped).</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => Editor.Send(command);
        public event EventHandler ImpliedSelectionChanged;
        internal void RaiseImpliedSelectionChanged() => ImpliedSelectionChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Stand-in only (the host example calls it): runs one command, leaving the quiescent state around it, and
        /// clears the pickfirst set first unless the command takes it (UsePickSet).
        /// </summary>
        public void ExecuteCommand(string globalName, CommandFlags flags, Action command)
        {
            if (!flags.HasFlag(CommandFlags.UsePickSet)) Editor.SetImpliedSelection(new ObjectId[0]);
            Editor.RaiseQuiescent(false);
            try { command(); }
            finally { Editor.RaiseQuiescent(true); }
        }
    }
}
