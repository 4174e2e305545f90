// Stand-in for the CAD host (AutoCAD .NET API): the editor. Prompts and messages go to standard output; each answer
// is one line read from Editor.Input (standard input unless a test sets another reader), and echoed:
//   point      x,y[,z]                 (UCS; a jig receives it in WCS)
//   entity     handle [x,y[,z]]        (hex handle, optional picked point)
//   selection  handle handle ... | all (space or comma separated)
//   number, keyword (or a unique start of one), an empty line for none/default, "esc" to cancel; end of input cancels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.EditorInput
{
    /// <summary>
    /// Every prompt uses one loop. Ask shows the text built by PromptOptions.Shown, reads one line
    /// and echoes it. "esc", "*cancel*" or the end of input cancels, and an empty line gives None
    /// or a default. A keyword is then matched, exactly or by a unique start, before the line is
    /// parsed as the prompt's type; a line that can't be used prints a message and asks again.
    /// Entities and selections are looked up only among unerased entities of the current space, by
    /// hex handle.
    /// </summary>
    public enum PromptStatus { Other = 5028, Modeless = 5027, None = 5000, OK = 5100, Keyword = -5005, Cancel = -5002, Error = -5001 }
    public enum SamplerStatus { OK = 0, NoChange = 1, Cancel = 2 }
    [Flags]
    public enum UserInputControls
    {
        Default = 0, GovernedByOrthoMode = 1, NullResponseAccepted = 2, DontEchoCancelForCtrlC = 4, DontUpdateLastPoint = 8,
        NoZeroResponseAccepted = 32, NoNegativeResponseAccepted = 64, Accept3dCoordinates = 128, AnyBlankTerminatesInput = 512,
        GovernedByUCSDetect = 4096
    }

    public class KeywordCollection : List<string>
    {
        public string Default { get; set; }
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        private bool AppendKeywordsToMessage = true;
        public bool AllowNone { get; set; }
        public bool AllowArbitraryInput { get; set; }
        /// <summary>The message shows the keywords itself; <paramref name="globalKeywords"/> lists them, space separated.</summary>
        public void SetMessageAndKeywords(string messageAndKeywords, string globalKeywords)
        {
            Message = messageAndKeywords;
            AppendKeywordsToMessage = false;
            Keywords.Clear();
            Keywords.AddRange(globalKeywords.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        internal string Shown => Message + (AppendKeywordsToMessage && Keywords.Count > 0 ? $" [{string.Join("/", Keywords)}]" : "")
            + (Keywords.Default != null ? $" <{Keywords.Default}>" : "");
    }

    public class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        /// <summary>
        /// UseBasePoint, BasePoint and UseDashedLine are stored but never read by the point prompt,
        /// so no rubber-band line is involved, unlike AutoCAD, which draws one from the base point.
        /// </summary>
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
        public bool UseDashedLine { get; set; }
    }

    public class PromptEntityOptions : PromptOptions
    {
        internal readonly List<(Type type, bool exact)> allowed = new List<(Type, bool)>();
        /// <summary>
        /// This default reject message lets AddAllowedClass work without SetRejectMessage, unlike
        /// AutoCAD, which throws when AddAllowedClass comes before SetRejectMessage.
        /// </summary>
        internal string reject = "\n*Invalid selection*";
        public PromptEntityOptions(string message) : base(message) { }
        public bool AllowObjectOnLockedLayer { get; set; }
        public void SetRejectMessage(string message) => reject = message;
        public void AddAllowedClass(Type type, bool exactMatch) => allowed.Add((type, exactMatch));
    }

    public class PromptSelectionOptions : PromptOptions
    {
        public PromptSelectionOptions() : base("\nSelect objects:") { }
        public bool AllowDuplicates { get; set; }
        public bool RejectObjectsOnLockedLayers { get; set; }
        public bool RejectObjectsFromNonCurrentSpace { get; set; }
        public string MessageForAdding { get => Message; set => Message = value; }
    }

    public class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
    }

    public abstract class PromptNumericalOptions : PromptOptions
    {
        protected PromptNumericalOptions(string message) : base(message) { }
        public bool UseDefaultValue { get; set; }
    }

    public class PromptDoubleOptions : PromptNumericalOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
    }

    public class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult = "") { Status = status; StringResult = stringResult; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus status, Point3d value = default, string s = "") : base(status, s) { Value = value; }
        public Point3d Value { get; }
    }

    public class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus status, ObjectId id = default, Point3d picked = default, string s = "") : base(status, s) { ObjectId = id; PickedPoint = picked; }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
    }

    public class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus status, double value = 0, string s = "") : base(status, s) { Value = value; }
        public double Value { get; }
    }

    public class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value = null) : base(status) { Value = value; }
        public SelectionSet Value { get; }
    }

    public class SelectionSet
    {
        private readonly ObjectId[] ids;
        internal SelectionSet(IEnumerable<ObjectId> ids) { this.ids = ids.ToArray(); }
        public int Count => ids.Length;
        public ObjectId[] GetObjectIds() => (ObjectId[])ids.Clone();
    }

    /// <summary>DXF-code filter: 0 = type name(s), 8 = layer name(s), with wildcards * ? and comma lists; -4 groups &lt;or or&gt;, &lt;and and&gt;, &lt;not not&gt;.</summary>
    public class SelectionFilter
    {
        private readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value; }
        internal bool Matches(Entity e) { int i = 0; return Group(e, ref i, "and"); }
        private bool Group(Entity e, ref int i, string op)
        {
            bool? acc = null;
            while (i < values.Length)
            {
                var tv = values[i++];
                bool r;
                if (tv.TypeCode == (short)DxfCode.Operator)
                {
                    var s = tv.Value.ToString().ToLowerInvariant();
                    if (s.EndsWith(">")) break;
                    r = Group(e, ref i, s.TrimStart('<'));
                    if (s == "<not") r = !r;
                }
                else r = tv.TypeCode switch { 0 => Like(e.ObjectId.ObjectClass?.DxfName ?? Runtime.RXObject.GetClass(e.GetType()).DxfName, tv.Value), 8 => Like(e.Layer, tv.Value), _ => true };
                acc = acc == null ? r : op == "or" ? acc | r : op == "xor" ? acc ^ r : acc & r;
            }
            return acc ?? true;
        }
        private static bool Like(string name, object patterns) => patterns.ToString().Split(',').Any(p =>
            Regex.IsMatch(name, "^" + Regex.Escape(p.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase));
    }

    public class InputPointContext
    {
        internal InputPointContext(Point3d point, ViewportDraw draw) { RawPoint = point; DrawContext = draw; }
        public Point3d RawPoint { get; }
        /// <summary>
        /// Fixed to true in this stub, whereas AutoCAD reports whether a point was actually
        /// computed for the cursor.
        /// </summary>
        public bool PointComputed => true;
        public ViewportDraw DrawContext { get; }
    }

    public class PointMonitorEventArgs : EventArgs
    {
        internal PointMonitorEventArgs(InputPointContext context) { Context = context; }
        public InputPointContext Context { get; }
    }

    public delegate void PointMonitorEventHandler(object sender, PointMonitorEventArgs e);

    public abstract class Jig
    {
        protected internal abstract SamplerStatus Sampler(JigPrompts prompts);
    }

    public abstract class EntityJig : Jig
    {
        protected EntityJig(Entity entity) { Entity = entity; }
        protected Entity Entity { get; }
        protected internal abstract bool Update();
    }

    public abstract class DrawJig : Jig
    {
        protected internal abstract bool WorldDraw(WorldDraw draw);
    }

    public class JigPromptOptions : PromptOptions
    {
        public JigPromptOptions() : base("") { }
        public UserInputControls UserInputControls { get; set; }
    }

    public class JigPromptPointOptions : JigPromptOptions
    {
        public bool UseBasePoint { get; set; }
        public Point3d BasePoint { get; set; }
    }

    /// <summary>What a jig's Sampler asks for: each call reads one typed line, as one cursor position.</summary>
    public class JigPrompts
    {
        private readonly Editor editor;
        internal JigPrompts(Editor editor) { this.editor = editor; }
        internal PromptPointResult Last { get; private set; } = new PromptPointResult(PromptStatus.Cancel);
        public PromptPointResult AcquirePoint(JigPromptPointOptions options)
        {
            // Of the jig's UserInputControls, only NullResponseAccepted has an effect here; the
            // other flags are ignored, unlike AutoCAD, which honours them.
            options.AllowNone = options.UserInputControls.HasFlag(UserInputControls.NullResponseAccepted);
            var r = editor.PointPrompt(options);
            return Last = r.Status == PromptStatus.OK ? new PromptPointResult(PromptStatus.OK, r.Value.TransformBy(editor.CurrentUserCoordinateSystem)) : r;
        }
    }

    public sealed class Editor
    {
        /// <summary>Stand-in only: where typed answers come from (standard input unless a test sets another reader).</summary>
        public static TextReader Input { get; set; } = Console.In;
        private static readonly Queue<string> sent = new Queue<string>();
        /// <summary>Stand-in only: the next command word, from strings sent to execute first, then from Input (null at the end).</summary>
        public static string ReadCommand()
        {
            if (sent.Count > 0) return sent.Dequeue();
            var line = Input.ReadLine();
            return line?.Trim();
        }
        internal static void Send(string text)
        {
            foreach (var word in text.Replace("\x03", " ").Split(new[] { ' ', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)) sent.Enqueue(word);
        }

        private ObjectId[] implied = new ObjectId[0];
        private ViewTableRecord view = new ViewTableRecord();
        internal Editor(Document document) { Document = document; }
        public Document Document { get; }
        public Matrix3d CurrentUserCoordinateSystem { get; set; } = Matrix3d.Identity;
        public event PointMonitorEventHandler PointMonitor;
        public event EventHandler EnteringQuiescentState;
        public event EventHandler LeavingQuiescentState;
        internal void RaiseQuiescent(bool entering) => (entering ? EnteringQuiescentState : LeavingQuiescentState)?.Invoke(this, EventArgs.Empty);

        public void WriteMessage(string message, params object[] parameter) =>
            Console.Out.Write(parameter.Length == 0 ? message : string.Format(message, parameter));

        private string Ask(string shown)
        {
            Console.Out.Write((shown.StartsWith("\n") || shown.StartsWith("\r") ? "" : "\n") + shown.TrimEnd() + " ");
            var line = Input.ReadLine();
            Console.Out.Write(line ?? "");
            return line?.Trim();
        }
        private static bool IsCancel(string line) => line == null || line.Equals("esc", StringComparison.OrdinalIgnoreCase) || line.Equals("*cancel*", StringComparison.OrdinalIgnoreCase);
        private static string Keyword(PromptOptions o, string line)
        {
            var hits = o.Keywords.Where(k => k.Equals(line, StringComparison.OrdinalIgnoreCase)).ToList();
            if (hits.Count == 0) hits = o.Keywords.Where(k => line.Length > 0 && k.StartsWith(line, StringComparison.OrdinalIgnoreCase)).ToList();
            return hits.Count == 1 ? hits[0] : null;
        }
        private static bool TryPoint(string s, out Point3d p)
        {
            var n = s.Split(',');
            var v = new double[3];
            bool ok = n.Length >= 2 && n.Length <= 3 && n.Select((x, i) => double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])).All(b => b);
            p = new Point3d(v[0], v[1], v[2]);
            return ok;
        }

        internal PromptPointResult PointPrompt(PromptOptions o)
        {
            while (true)
            {
                var line = Ask(o.Shown);
                if (IsCancel(line)) return new PromptPointResult(PromptStatus.Cancel);
                if (line == "" && o.AllowNone) return new PromptPointResult(PromptStatus.None);
                var kw = line == "" ? null : Keyword(o, line);
                if (kw != null) return new PromptPointResult(PromptStatus.Keyword, default, kw);
                if (TryPoint(line, out var p)) return new PromptPointResult(PromptStatus.OK, p);
                WriteMessage("\nPoint or option keyword required.");
            }
        }

        /// <summary>The typed point is shown to the PointMonitor handlers (in WCS) before it is returned (in UCS).</summary>
        public PromptPointResult GetPoint(PromptPointOptions options)
        {
            var r = PointPrompt(options);
            if (r.Status == PromptStatus.OK)
                PointMonitor?.Invoke(this, new PointMonitorEventArgs(new InputPointContext(r.Value.TransformBy(CurrentUserCoordinateSystem), new ViewportDraw(new Viewport(view.Height)))));
            return r;
        }
        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        private IEnumerable<Entity> SpaceEntities() => ((BlockTableRecord)Document.Database.CurrentSpaceId.obj).Entities.Where(i => !i.IsErased).Select(i => (Entity)i.obj);
        private Entity Find(string hex)
        {
            if (!long.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var h)) return null;
            return SpaceEntities().FirstOrDefault(e => e.handle == h);
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options)
        {
            while (true)
            {
                var line = Ask(options.Shown);
                if (IsCancel(line)) return new PromptEntityResult(PromptStatus.Cancel);
                if (line == "" && options.AllowNone) return new PromptEntityResult(PromptStatus.None);
                var kw = line == "" ? null : Keyword(options, line);
                if (kw != null) return new PromptEntityResult(PromptStatus.Keyword, default, default, kw);
                var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                var e = parts.Length == 0 ? null : Find(parts[0]);
                Point3d picked = default;
                if (e == null || parts.Length == 2 && !TryPoint(parts[1], out picked)) { WriteMessage("\n*Invalid selection*"); continue; }
                if (options.allowed.Count > 0 && !options.allowed.Any(a => a.exact ? e.GetType() == a.type : a.type.IsInstanceOfType(e))) { WriteMessage(options.reject); continue; }
                if (!options.AllowObjectOnLockedLayer && e.IsOnLockedLayer) { WriteMessage("\nThe object is on a locked layer."); continue; }
                // With no typed point, the picked point is invented: a curve's start, a block
                // reference's position or the centre of the bounds (else the origin), converted
                // from WCS to UCS. AutoCAD instead returns where the user clicked.
                if (parts.Length == 1) picked = PickPoint(e).TransformBy(CurrentUserCoordinateSystem.Inverse());
                return new PromptEntityResult(PromptStatus.OK, e.ObjectId, picked);
            }
        }
        private static Point3d PickPoint(Entity e) => e is Curve c ? c.StartPoint : e is BlockReference b ? b.Position
            : e.Bounds is Extents3d x ? x.MinPoint + (x.MaxPoint - x.MinPoint) * 0.5 : Point3d.Origin;

        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var line = Ask(options.Shown);
            if (IsCancel(line)) return new PromptSelectionResult(PromptStatus.Cancel);
            // AllowDuplicates and RejectObjectsFromNonCurrentSpace are ignored. A handle typed
            // twice is kept once even when AllowDuplicates is set, unlike AutoCAD, and only
            // current-space entities can be found at all.
            var picked = new List<Entity>();
            if (line.Equals("all", StringComparison.OrdinalIgnoreCase)) picked.AddRange(SpaceEntities());
            else foreach (var word in line.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var e = Find(word);
                    if (e == null) WriteMessage($"\n{word} was not found.");
                    else if (!picked.Contains(e)) picked.Add(e);
                }
            int locked = options.RejectObjectsOnLockedLayers ? picked.RemoveAll(e => e.IsOnLockedLayer) : 0;
            if (locked > 0) WriteMessage($"\n{locked} were on a locked layer.");
            if (filter != null) picked.RemoveAll(e => !filter.Matches(e));
            WriteMessage($"\n{picked.Count} found");
            return picked.Count == 0 ? new PromptSelectionResult(PromptStatus.Error) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(picked.Select(e => e.ObjectId)));
        }
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);

        /// <summary>The pickfirst set (objects selected before the command).</summary>
        public PromptSelectionResult SelectImplied()
        {
            var ids = implied.Where(i => !i.IsErased).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }
        public void SetImpliedSelection(ObjectId[] selectedObjects)
        {
            if (implied.SequenceEqual(selectedObjects)) return;
            implied = selectedObjects.ToArray();
            Document.RaiseImpliedSelectionChanged();
        }

        public PromptDoubleResult GetDouble(PromptDoubleOptions options)
        {
            while (true)
            {
                var line = Ask(options.Shown + (options.UseDefaultValue ? $" <{options.DefaultValue.ToString(CultureInfo.InvariantCulture)}>" : ""));
                if (IsCancel(line)) return new PromptDoubleResult(PromptStatus.Cancel);
                if (line == "" && options.UseDefaultValue) return new PromptDoubleResult(PromptStatus.OK, options.DefaultValue);
                if (line == "" && options.AllowNone) return new PromptDoubleResult(PromptStatus.None);
                var kw = line == "" ? null : Keyword(options, line);
                if (kw != null) return new PromptDoubleResult(PromptStatus.Keyword, 0, kw);
                if (double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) return new PromptDoubleResult(PromptStatus.OK, v);
                WriteMessage("\nRequires a number.");
            }
        }

        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            while (true)
            {
                var line = Ask(options.Shown);
                if (IsCancel(line)) return new PromptResult(PromptStatus.Cancel);
                if (line == "" && options.Keywords.Default != null) return new PromptResult(PromptStatus.OK, options.Keywords.Default);
                if (line == "" && options.AllowNone) return new PromptResult(PromptStatus.None);
                var kw = line == "" ? null : Keyword(options, line);
                if (kw != null) return new PromptResult(PromptStatus.OK, kw);
                if (options.AllowArbitraryInput && line != "") return new PromptResult(PromptStatus.OK, line);
                WriteMessage("\nInvalid option keyword.");
            }
        }

        /// <summary>
        /// One typed line goes through the jig's Sampler, then Update (EntityJig) or WorldDraw (DrawJig), as a click
        /// would; the result is that of the point acquired (Cancel if the Sampler acquired none).
        /// </summary>
        public PromptResult Drag(Jig jig)
        {
            var prompts = new JigPrompts(this);
            var status = jig.Sampler(prompts);
            if (status == SamplerStatus.OK)
            {
                if (jig is EntityJig ej) ej.Update();
                else if (jig is DrawJig dj) dj.WorldDraw(new WorldDraw());
            }
            return prompts.Last;
        }

        public ViewTableRecord GetCurrentView() => (ViewTableRecord)view.Clone();
        public void SetCurrentView(ViewTableRecord value) => view = (ViewTableRecord)value.Clone();
        /// <summary>
        /// Empty in this stub, whereas AutoCAD redraws the screen.
        /// </summary>
        public void UpdateScreen() { }
    }
}
