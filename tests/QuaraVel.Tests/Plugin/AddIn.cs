using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Ninject;
using QuaraVel.Application.Plugin;
using QuaraVel.Application.UserInterface;
using QuaraVel.Core.Entities;
using QuaraVel.Infrastructure.DataAccess;
using Xunit;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuaraVel.Tests.Plugin
{
    /// <summary>
    /// The add-in as the host joins it: the bundle laid out around the test output (the DLLs here, a fresh copy of
    /// the repository's Resources two levels above), Plugin.Initialize run once, then each command run as the host
    /// runs it, on the active drawing, its prompts answered from typed lines; what it writes to the command line
    /// is returned. Location GB, as the shipped main database holds it.
    /// </summary>
    public sealed class AddIn
    {
        private readonly StringWriter console = new StringWriter();
        public readonly string Resources = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "..", "..", "Resources"));
        public readonly string Started;

        public AddIn()
        {
            var repo = AppContext.BaseDirectory;
            while (!Directory.Exists(Path.Combine(repo, "Resources", "db"))) repo = Path.GetDirectoryName(repo);
            if (Directory.Exists(Resources)) Directory.Delete(Resources, true);
            foreach (var file in Directory.GetFiles(Path.Combine(repo, "Resources"), "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(Resources, Path.GetRelativePath(Path.Combine(repo, "Resources"), file));
                if (to.Contains(Path.Combine(Resources, "db"))) continue;
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            Console.SetOut(console);
            AcadApp.DocumentManager.Add(null);
            new QuaraVel.Application.Plugin.Plugin().Initialize();
            Started = console.ToString();
            Prefs(p => p.Location = "GB");
        }

        public IKernel Kernel => Commands.Kernel;
        public CADUtils Cad => Kernel.Get<CADUtils>();
        public Document Doc => AcadApp.DocumentManager.MdiActiveDocument;
        /// <summary>The one Commands the host makes, with its parameterless constructor.</summary>
        public Commands Commands => commands ??= new Commands();
        private Commands commands;

        public void Prefs(Action<Preferences> change)
        {
            var repository = Kernel.Get<IPreferencesRepository>();
            var preferences = repository.GetPreferences();
            change(preferences);
            repository.SavePreferences(preferences);
        }

        /// <summary>Runs the command as the host does (one Commands for all) and returns what it wrote.</summary>
        public string Run(string command, params string[] typed)
        {
            Editor.Input = new StringReader(string.Join("\n", typed) + "\n");
            var start = console.GetStringBuilder().Length;
            var method = typeof(Commands).GetMethods().Single(m => m.GetCustomAttribute<CommandMethodAttribute>()?.GlobalName == command);
            Doc.ExecuteCommand(command, method.GetCustomAttribute<CommandMethodAttribute>().Flags, () => method.Invoke(Commands, null));
            return console.ToString().Substring(start);
        }

        /// <summary>A new empty drawing becomes the active one.</summary>
        public void NewDrawing() => AcadApp.DocumentManager.Add(null);

        /// <summary>Answers the next dialog with OK after <paramref name="choose"/> sets its view model.</summary>
        public List<object> AnswerDialogs(Action<object> choose)
        {
            var dialogs = new Dialogs { Choose = choose };
            Kernel.Rebind<IDialogService>().ToConstant(dialogs);
            return dialogs.Shown;
        }

        /// <summary>A catalogue structure placed as the add-in places a pole: block inserted, data saved on it.</summary>
        public string Pole(string structureId, double x, double y, string number, string name = null)
        {
            var structure = Kernel.Get<StructureFactory>().GetStructureCadModel(structureId);
            structure.Number = number;
            structure.Name = name ?? structure.Name;
            structure.Handle = Cad.InsertBlockRefepence(structure.BlockName, new Point3d(x, y, 0));
            Cad.SaveDwgObjectToDwg(structure);
            return structure.Handle;
        }

        /// <summary>A catalogue conductor saved on a new polyline through the points x1,y1,x2,y2,...</summary>
        public string Conductor(string conductorId, string number, params double[] xy)
        {
            var conductor = Kernel.Get<ConductorFactory>().GetConductor(conductorId);
            conductor.Number = number;
            conductor.Handle = Polyline(xy);
            Cad.SaveDwgObjectToDwg(conductor);
            return conductor.Handle;
        }

        /// <summary>Sets the text of a block's attribute as a drawing made in the CAD program may hold it.</summary>
        public void Attribute(string handle, string tag, string text)
        {
            using var tr = Doc.Database.TransactionManager.StartTransaction();
            foreach (ObjectId id in ((BlockReference)tr.GetObject(Converter.ToObjectId(handle), OpenMode.ForRead)).AttributeCollection)
                if (tr.GetObject(id, OpenMode.ForWrite) is AttributeReference a && a.Tag == tag) a.TextString = text;
            tr.Commit();
        }

        public string Polyline(params double[] xy)
        {
            var polyline = new Polyline();
            for (int i = 0; i < xy.Length / 2; i++) polyline.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
            using var tr = Doc.Database.TransactionManager.StartTransaction();
            ((BlockTableRecord)tr.GetObject(Doc.Database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(polyline);
            tr.AddNewlyCreatedDBObject(polyline, true);
            tr.Commit();
            return polyline.Handle.ToString();
        }

        public XElement Xml(string handle) => ExtDictUtils.GetXMLfromCADEntity(Converter.ToObjectId(handle));

        /// <summary>The entities of the current space (of the given type), as the transaction opens them.</summary>
        public List<T> Entities<T>() where T : Entity
        {
            using var tr = Doc.Database.TransactionManager.StartTransaction();
            var space = (BlockTableRecord)tr.GetObject(Doc.Database.CurrentSpaceId, OpenMode.ForRead);
            return space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<T>().ToList();
        }

        private sealed class Dialogs : IDialogService
        {
            public Action<object> Choose;
            public readonly List<object> Shown = new List<object>();
            public void Register<TViewModel, TView>() where TViewModel : IDialogRequestClose where TView : IDialog { }
            public bool? ShowDialog<TViewModel>(TViewModel viewModel) where TViewModel : IDialogRequestClose
            {
                Shown.Add(viewModel);
                Choose(viewModel);
                return true;
            }
        }
    }

    [CollectionDefinition("AddIn")]
    public class AddInCollection : ICollectionFixture<AddIn> { }
}
