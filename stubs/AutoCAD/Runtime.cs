// Stand-in for the CAD host (AutoCAD .NET API): runtime, colour, graphics, context and palette types the add-in calls.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags { Modal = 0, Transparent = 1, UsePickSet = 2, Redraw = 4, NoBlockEditor = 0x1000000, Session = 0x200000 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) : this(globalName, CommandFlags.Modal) { }
        public CommandMethodAttribute(string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    public enum ErrorStatus { OK, NullObjectId, WasErased, OnLockedLayer, UnknownHandle, KeyNotFound, DuplicateKey, FileNotFound,
        InvalidInput, NoActiveTransactions, DegenerateGeometry, UndefinedLineType, WrongObjectType }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus status) : base("e" + status) { ErrorStatus = status; }
        internal Exception(string status, string message) : base(status + ": " + message) { ErrorStatus = ErrorStatus.InvalidInput; }
        public ErrorStatus ErrorStatus { get; }
    }

    /// <summary>Base of the host's objects. Clone gives a copy that belongs to no drawing.</summary>
    public abstract class RXObject : IDisposable
    {
        public static RXClass GetClass(Type type) => new RXClass(type);
        public virtual object Clone() => MemberwiseClone();
        public virtual void Dispose() { }
    }

    public class RXClass
    {
        private static readonly Dictionary<string, string> dxf = new Dictionary<string, string> {
            ["BlockReference"] = "INSERT", ["Polyline"] = "LWPOLYLINE", ["Mline"] = "MLINE", ["Line"] = "LINE", ["Circle"] = "CIRCLE",
            ["DBText"] = "TEXT", ["MText"] = "MTEXT", ["MLeader"] = "MULTILEADER", ["Table"] = "ACAD_TABLE", ["Spline"] = "SPLINE",
            ["AlignedDimension"] = "DIMENSION", ["RotatedDimension"] = "DIMENSION", ["AttributeReference"] = "ATTRIB",
            ["AttributeDefinition"] = "ATTDEF", ["DBDictionary"] = "DICTIONARY", ["LayerTableRecord"] = "LAYER" };
        internal RXClass(Type type) { Type = type; }
        internal Type Type { get; }
        public string DxfName => dxf.TryGetValue(Type.Name, out var n) ? n : Type.Name.ToUpperInvariant();
        public bool IsDerivedFrom(RXClass other) => other.Type.IsAssignableFrom(Type);
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, None = 200 }

    /// <summary>Either an ACI index (0 = ByBlock, 256 = ByLayer) or an RGB colour.</summary>
    public sealed class Color
    {
        private static readonly string[] names = { "BYBLOCK", "red", "yellow", "green", "cyan", "blue", "magenta", "white" };
        private Color(ColorMethod method, short index, byte r, byte g, byte b) { ColorMethod = method; ColorIndex = index; Red = r; Green = g; Blue = b; }
        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
        public static Color FromColorIndex(ColorMethod method, short index) =>
            index == 256 || method == ColorMethod.ByLayer ? new Color(ColorMethod.ByLayer, 256, 0, 0, 0)
            : index == 0 || method == ColorMethod.ByBlock ? new Color(ColorMethod.ByBlock, 0, 0, 0, 0)
            : new Color(ColorMethod.ByAci, index, 0, 0, 0);
        internal static Color FromRgb(byte r, byte g, byte b) => new Color(ColorMethod.ByColor, -1, r, g, b);
        public static Color FromColor(System.Drawing.Color c) => FromRgb(c.R, c.G, c.B);
        public string ColorNameForDisplay => ColorMethod == ColorMethod.ByLayer ? "BYLAYER" : ColorMethod == ColorMethod.ByColor
            ? $"{Red},{Green},{Blue}" : ColorIndex < names.Length ? names[ColorIndex] : ColorIndex.ToString();
        /// <summary>Text form kept in the stand-in's drawing file: 256, 0, an ACI index, or r,g,b.</summary>
        public override string ToString() => ColorMethod == ColorMethod.ByColor ? $"{Red},{Green},{Blue}" : ColorIndex.ToString();
        internal static Color Parse(string s)
        {
            var p = s.Split(',');
            return p.Length == 3 ? FromRgb(byte.Parse(p[0]), byte.Parse(p[1]), byte.Parse(p[2])) : FromColorIndex(ColorMethod.ByAci, short.Parse(s));
        }
        public override bool Equals(object o) => o is Color c && c.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    /// <summary>Anything that can be drawn. The stand-in has no screen, so drawing does nothing.</summary>
    public abstract class Drawable : Runtime.RXObject { }

    public class Geometry
    {
        public bool Draw(Drawable value) => true;
    }

    public class WorldGeometry : Geometry { }
    public class ViewportGeometry : WorldGeometry { }

    public class WorldDraw
    {
        public WorldGeometry Geometry { get; } = new WorldGeometry();
    }

    public class ViewportDraw
    {
        internal ViewportDraw(Viewport viewport) { Viewport = viewport; }
        public ViewportGeometry Geometry { get; } = new ViewportGeometry();
        public Viewport Viewport { get; }
    }

    public class Viewport
    {
        private readonly double pixelsPerUnit;
        /// <summary>The view is taken as 1000 pixels high.</summary>
        internal Viewport(double viewHeight) { pixelsPerUnit = 1000 / viewHeight; }
        /// <summary>
        /// The point is ignored, so every point gets the same count; in AutoCAD the result can
        /// change with the point, as in a perspective view.
        /// </summary>
        public Point2d GetNumPixelsInUnitSquare(Point3d point) => new Point2d(pixelsPerUnit, pixelsPerUnit);
    }

    public struct FontDescriptor
    {
        public FontDescriptor(string typeface, bool bold, bool italic, int characterSet, int pitchAndFamily)
        { TypeFace = typeface; Bold = bold; Italic = italic; CharacterSet = characterSet; PitchAndFamily = pitchAndFamily; }
        public string TypeFace { get; }
        public bool Bold { get; }
        public bool Italic { get; }
        public int CharacterSet { get; }
        public int PitchAndFamily { get; }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static class ObjectContexts
    {
        public static void AddContext(DBObject obj, ObjectContext context)
        {
            if (!obj.contexts.Contains(context.Name)) obj.contexts.Add(context.Name);
        }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public enum StateEventIndex { Show = 0, Hide = 1, ThemeChange = 2 }

    public class PaletteSetStateEventArgs : EventArgs
    {
        public PaletteSetStateEventArgs(StateEventIndex state) { NewState = state; }
        public StateEventIndex NewState { get; }
    }

    public delegate void PaletteSetStateEventHandler(object sender, PaletteSetStateEventArgs e);

    public class Palette
    {
        internal Palette(string name, object content) { Name = name; Content = content; }
        public string Name { get; }
        internal object Content { get; }
    }

    /// <summary>Keeps its shown/hidden state; there is no window.</summary>
    public class PaletteSet
    {
        private bool visible;
        /// <summary>
        /// The command name and the Guid are ignored in this stub, whereas AutoCAD uses the Guid to
        /// save and restore the palette set's layout between sessions.
        /// </summary>
        public PaletteSet(string name, string cmd, Guid toolId) { Name = name; }
        public string Name { get; set; }
        public Palette AddVisual(string name, System.Windows.Media.Visual control) => Add(name, (object)control);
        public Palette Add(string name, System.Windows.Forms.Control control) => Add(name, (object)control);
        /// <summary>
        /// The new Palette is returned but not kept in the set, so nothing is added; in AutoCAD,
        /// Add and AddVisual put a new tab into the palette set.
        /// </summary>
        private Palette Add(string name, object content) => new Palette(name, content);
        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value) return;
                visible = value;
                StateChanged?.Invoke(this, new PaletteSetStateEventArgs(value ? StateEventIndex.Show : StateEventIndex.Hide));
            }
        }
        public event PaletteSetStateEventHandler StateChanged;
    }
}
