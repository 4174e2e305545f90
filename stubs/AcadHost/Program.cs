// Host example: does the CAD host's part on the stand-in (stubs/AutoCAD). It opens a drawing (or starts a new one),
// loads the add-in from its own folder, calls Initialize, then runs the command each input line names; the lines
// after a command answer its prompts. It prints what each command added, changed or erased, and can save the drawing.
//   AcadHost [in.dwg] [out.dwg] < script.txt
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

public static class Host
{
    private static readonly Dictionary<string, (MethodInfo method, CommandFlags flags)> commands = new(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<Type, object> instances = new();

    public static int Main(string[] args)
    {
        var doc = args.Length > 0 && File.Exists(args[0]) ? AcadApp.DocumentManager.Open(args[0]) : AcadApp.DocumentManager.Add(null);
        Console.WriteLine($"Drawing: {doc.Name}");
        var addIn = Path.Combine(AppContext.BaseDirectory, "QuaraVel.Application.Plugin.dll");
        if (!File.Exists(addIn)) { Console.Error.WriteLine($"The add-in is not built: {addIn}"); return 1; }
        var app = Load(Assembly.LoadFrom(addIn));
        string name;
        while (Prompt() && (name = Editor.ReadCommand()) != null)
        {
            Console.Write(name);
            if (name != "") Run(name);
        }
        app?.Terminate();
        if (args.Length > 1) { AcadApp.DocumentManager.MdiActiveDocument.Database.SaveAs(args[1], DwgVersion.Current); Console.WriteLine($"\nSaved {args[1]}"); }
        return 0;
    }

    private static bool Prompt() { Console.Write("\nCommand: "); return true; }

    /// <summary>Finds the [CommandMethod]s and the IExtensionApplication of the add-in and initializes it.</summary>
    public static IExtensionApplication Load(Assembly addIn)
    {
        foreach (var m in addIn.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)))
            foreach (var a in m.GetCustomAttributes<CommandMethodAttribute>()) commands[a.GlobalName] = (m, a.Flags);
        var type = addIn.GetTypes().FirstOrDefault(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract);
        var app = type == null ? null : (IExtensionApplication)Activator.CreateInstance(type);
        app?.Initialize();
        return app;
    }

    /// <summary>Runs one command as the host does (one instance per class, made with its parameterless constructor) and prints what it changed.</summary>
    public static void Run(string name)
    {
        if (!commands.TryGetValue(name, out var c)) { Console.WriteLine($"Unknown command \"{name.ToUpperInvariant()}\"."); return; }
        var doc = AcadApp.DocumentManager.MdiActiveDocument;
        var before = Snapshot(doc.Database);
        try
        {
            object target = c.method.IsStatic ? null : instances.TryGetValue(c.method.DeclaringType, out var o) ? o : instances[c.method.DeclaringType] = Activator.CreateInstance(c.method.DeclaringType);
            doc.ExecuteCommand(name, c.flags, () => c.method.Invoke(target, null));
        }
        catch (TargetInvocationException e) { Console.WriteLine($"\nUnhandled exception in {name}: {e.InnerException}"); }
        var after = Snapshot(doc.Database);
        foreach (var p in after.Where(p => !before.ContainsKey(p.Key))) Console.Write($"\n+ added {p.Key}\n{p.Value}");
        foreach (var p in after.Where(p => before.TryGetValue(p.Key, out var t) && t != p.Value)) Console.Write($"\n* changed {p.Key}\n{p.Value}");
        foreach (var handle in before.Keys.Where(h => !after.ContainsKey(h))) Console.Write($"\n- erased {handle}\n");
    }

    /// <summary>Each model space entity with what it owns, as drawing text, by handle.</summary>
    private static Dictionary<string, string> Snapshot(Database db)
    {
        using var tr = db.TransactionManager.StartTransaction();
        var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead);
        return space.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).ToDictionary(e => e.Handle.ToString(), e => e.ToString());
    }
}
