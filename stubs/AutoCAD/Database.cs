// Stand-in for the CAD host (AutoCAD .NET API): the in-memory drawing database, ids, transactions, symbol tables,
// dictionaries and Xrecords the add-in calls. Objects live in the Database until erased; a transaction keeps a copy of
// every object it opens and puts it back on abort.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }
    public enum DuplicateRecordCloning { NotApplicable = 0, Ignore = 1, Replace = 2 }
    public enum DwgVersion { Current = 0 }
    public enum AnnotativeStates { NotApplicable = 0, True = 1, False = 2 }
    public enum DxfCode { Invalid = -9999, Operator = -4, Start = 0, Text = 1, LayerName = 8, Real = 40, Int16 = 70, Int32 = 90 }
    public enum UnitsValue { Undefined = 0, Inches = 1, Feet = 2, Miles = 3, Millimeters = 4, Centimeters = 5, Meters = 6, Kilometers = 7 }

    public static class UnitsConverter
    {
        private static readonly double[] meters = { 1, 0.0254, 0.3048, 1609.344, 0.001, 0.01, 1, 1000 };
        /// <summary>Factor that turns a length in <paramref name="from"/> units into <paramref name="to"/> units (unitless counts as 1).</summary>
        public static double GetConversionFactor(UnitsValue from, UnitsValue to) => meters[(int)from] / meters[(int)to];
    }

    public struct Handle
    {
        public Handle(long value) { Value = value; }
        public long Value { get; }
        public override string ToString() => Value.ToString("X");
        public override bool Equals(object o) => o is Handle h && h.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
    }

    public struct ObjectId : IEquatable<ObjectId>
    {
        internal readonly DBObject obj;
        internal ObjectId(DBObject o) { obj = o; }
        public static ObjectId Null => default;
        public bool IsNull => obj == null;
        public bool IsErased => obj != null && obj.erased;
        public Handle Handle => obj == null ? default : obj.Handle;
        public Database Database => obj?.db;
        public RXClass ObjectClass => obj == null ? null : RXObject.GetClass(obj.GetType());
        /// <summary>Opens the object through the database's top transaction.</summary>
        public DBObject GetObject(OpenMode mode, bool openErased = false, bool forceOpenOnLockedLayer = false) =>
            (obj?.db?.TransactionManager.TopTransaction ?? throw new Exception(ErrorStatus.NoActiveTransactions)).GetObject(this, mode, openErased, forceOpenOnLockedLayer);
        public bool Equals(ObjectId o) => ReferenceEquals(obj, o.obj);
        public override bool Equals(object o) => o is ObjectId id && Equals(id);
        public override int GetHashCode() => obj == null ? 0 : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        public override string ToString() => obj == null ? "(0)" : $"({obj.Handle})";
    }

    public class ObjectIdCollection : List<ObjectId>
    {
        public ObjectIdCollection() { }
    }

    public class DBObjectCollection : List<DBObject> { }

    /// <summary>Source id → clone id of the last WblockCloneObjects.</summary>
    public class IdMapping : RXObject
    {
        internal readonly Dictionary<ObjectId, ObjectId> pairs = new Dictionary<ObjectId, ObjectId>();
    }

    public struct TypedValue
    {
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public override string ToString() => $"({TypeCode},{Value})";
    }

    public class ResultBuffer : RXObject
    {
        private readonly TypedValue[] values;
        public ResultBuffer(params TypedValue[] values) { this.values = values; }
        public TypedValue[] AsArray() => (TypedValue[])values.Clone();
    }

    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(DBObject obj) { DBObject = obj; }
        public DBObject DBObject { get; }
    }

    public delegate void ObjectEventHandler(object sender, ObjectEventArgs e);

    public abstract class HostApplicationServices
    {
        private static Database working;
        /// <summary>The database set here, else the active document's.</summary>
        public static Database WorkingDatabase
        {
            get => working ?? ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
            set => working = value;
        }
    }

    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public void AddPoint(Point3d p)
        {
            MinPoint = new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z));
        }
        /// <summary>Replaces the box by the box around its eight transformed corners.</summary>
        public void TransformBy(Matrix3d m)
        {
            var corners = Corners().Select(p => p.TransformBy(m)).ToList();
            MinPoint = MaxPoint = corners[0];
            foreach (var p in corners) AddPoint(p);
        }
        internal IEnumerable<Point3d> Corners()
        {
            for (int i = 0; i < 8; i++)
                yield return new Point3d((i & 1) == 0 ? MinPoint.X : MaxPoint.X, (i & 2) == 0 ? MinPoint.Y : MaxPoint.Y, (i & 4) == 0 ? MinPoint.Z : MaxPoint.Z);
        }
        internal static Extents3d Of(IEnumerable<Point3d> points)
        {
            Extents3d? e = null;
            foreach (var p in points) { if (e == null) e = new Extents3d(p, p); else { var x = e.Value; x.AddPoint(p); e = x; } }
            return e ?? throw new Exception(ErrorStatus.InvalidInput);
        }
    }

    public class ObjectContext
    {
        internal ObjectContext(string name) { Name = name; }
        public string Name { get; }
    }

    public class ObjectContextCollection
    {
        internal ObjectContextCollection(string name) { Name = name; }
        public string Name { get; }
        public ObjectContext CurrentContext { get; } = new ObjectContext("1:1");
    }

    public class ObjectContextManager
    {
        private readonly Dictionary<string, ObjectContextCollection> collections = new Dictionary<string, ObjectContextCollection>();
        public ObjectContextCollection GetContextCollection(string collectionName) =>
            collections.TryGetValue(collectionName, out var c) ? c : collections[collectionName] = new ObjectContextCollection(collectionName);
    }

    /// <summary>
    /// The drawing. Objects are kept by handle; the fields below the tables are the header variables saved with the
    /// drawing.
    /// </summary>
    public sealed class Database : RXObject
    {
        [NotSaved] internal Dictionary<long, DBObject> objects = new Dictionary<long, DBObject>();
        [NotSaved] internal long nextHandle = 1;

        public Database(bool buildDefaultDrawing, bool noDocument)
        {
            TransactionManager = new TransactionManager(this);
            if (!buildDefaultDrawing) return;
            BlockTableId = Root(new BlockTable());
            LayerTableId = Root(new LayerTable());
            LinetypeTableId = Root(new LinetypeTable());
            TextStyleTableId = Root(new TextStyleTable());
            DimStyleTableId = Root(new DimStyleTable());
            NamedObjectsDictionaryId = Root(new DBDictionary());
            var nod = (DBDictionary)NamedObjectsDictionaryId.obj;
            TableStyleDictionaryId = nod.SetAt("ACAD_TABLESTYLE", new DBDictionary());
            MLStyleDictionaryId = nod.SetAt("ACAD_MLINESTYLE", new DBDictionary());
            MLeaderStyleDictionaryId = nod.SetAt("ACAD_MLEADERSTYLE", new DBDictionary());
            // Only the model space block is created here: the default drawing in AutoCAD also
            // holds paper space blocks and their layouts, which this stub leaves out.
            CurrentSpaceId = ((SymbolTable)BlockTableId.obj).Add(new BlockTableRecord { Name = BlockTableRecord.ModelSpace });
            foreach (var lt in new[] { "ByBlock", "ByLayer", "Continuous" })
                ((SymbolTable)LinetypeTableId.obj).Add(new LinetypeTableRecord { Name = lt });
            Clayer = ((SymbolTable)LayerTableId.obj).Add(new LayerTableRecord { Name = "0" });
            Textstyle = ((SymbolTable)TextStyleTableId.obj).Add(new TextStyleTableRecord { Name = "Standard" });
            Dimstyle = ((SymbolTable)DimStyleTableId.obj).Add(new DimStyleTableRecord { Name = "Standard" });
            Tablestyle = ((DBDictionary)TableStyleDictionaryId.obj).SetAt("Standard", new TableStyle { Name = "Standard" });
            CmlstyleID = ((DBDictionary)MLStyleDictionaryId.obj).SetAt("STANDARD", new MlineStyle { Name = "STANDARD" });
            MLeaderstyle = ((DBDictionary)MLeaderStyleDictionaryId.obj).SetAt("Standard", new MLeaderStyle { Name = "Standard" });
        }

        private ObjectId Root(DBObject o) { Add(o, null); return o.ObjectId; }

        /// <summary>Makes the object part of this drawing under the owner, with a new handle.</summary>
        internal void Add(DBObject o, DBObject owner)
        {
            if (o.db != null) throw new Exception(ErrorStatus.InvalidInput);
            o.db = this;
            o.handle = nextHandle++;
            o.Owner = owner?.ObjectId ?? ObjectId.Null;
            objects[o.handle] = o;
            TransactionManager.TopTransaction?.added.Add(o);
        }

        public TransactionManager TransactionManager { get; }
        public ObjectId BlockTableId { get; private set; }
        public ObjectId LayerTableId { get; private set; }
        public ObjectId LinetypeTableId { get; private set; }
        public ObjectId TextStyleTableId { get; private set; }
        public ObjectId DimStyleTableId { get; private set; }
        public ObjectId NamedObjectsDictionaryId { get; private set; }
        public ObjectId TableStyleDictionaryId { get; private set; }
        public ObjectId MLStyleDictionaryId { get; private set; }
        public ObjectId MLeaderStyleDictionaryId { get; private set; }
        public ObjectId CurrentSpaceId { get; private set; }
        public ObjectId Clayer { get; set; }
        public ObjectId Textstyle { get; set; }
        public ObjectId Dimstyle { get; set; }
        public ObjectId Tablestyle { get; set; }
        public ObjectId MLeaderstyle { get; set; }
        public ObjectId CmlstyleID { get; set; }
        public double Cmlscale { get; set; } = 1;
        public int Cmljust { get; set; }
        public UnitsValue Insunits { get; set; } = UnitsValue.Meters;
        public bool TileMode { get; set; } = true;
        public ObjectContextManager ObjectContextManager { get; } = new ObjectContextManager();

        /// <summary>Box around the model space entities (inverted, ±1e20, when there are none).</summary>
        public Point3d Extmin => ModelExtents()?.MinPoint ?? new Point3d(1e20, 1e20, 1e20);
        public Point3d Extmax => ModelExtents()?.MaxPoint ?? new Point3d(-1e20, -1e20, -1e20);
        /// <summary>Paper space is not kept by the stand-in, so its extents are empty.</summary>
        public Point3d Pextmin => Point3d.Origin;
        public Point3d Pextmax => Point3d.Origin;
        private Extents3d? ModelExtents()
        {
            var boxes = ((BlockTableRecord)CurrentSpaceId.obj).Entities.Where(i => !i.IsErased).Select(i => ((Entity)i.obj).Bounds).Where(b => b != null).ToList();
            return boxes.Count == 0 ? (Extents3d?)null : Extents3d.Of(boxes.SelectMany(b => new[] { b.Value.MinPoint, b.Value.MaxPoint }));
        }

        public event ObjectEventHandler ObjectModified;
        internal void RaiseModified(DBObject o) => ObjectModified?.Invoke(this, new ObjectEventArgs(o));

        /// <summary>
        /// createIfNotFound and identifier are ignored in this stub, so an unknown handle always
        /// throws UnknownHandle; in AutoCAD, asking to create gives a new id for the handle
        /// instead.
        /// </summary>
        public ObjectId GetObjectId(bool createIfNotFound, Handle objHandle, int identifier) =>
            objects.TryGetValue(objHandle.Value, out var o) ? o.ObjectId : throw new Exception(ErrorStatus.UnknownHandle);

        /// <summary>Reads a drawing in the stand-in's text form (see DrawingText), replacing this database's content.</summary>
        public void ReadDwgFile(string fileName, FileShare fileSharing, bool allowCPConversion, string password)
        {
            if (!File.Exists(fileName)) throw new Exception(ErrorStatus.FileNotFound);
            DrawingText.Read(this, File.ReadAllLines(fileName));
        }

        /// <summary>
        /// The version is ignored, and the file gets the stub's text form rather than a DWG file as
        /// in AutoCAD.
        /// </summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            File.WriteAllText(fileName, DrawingText.Write(this));
        }

        /// <summary>
        /// Copies the objects (with everything they own) under the owner in the owner's database. Records they refer to
        /// (layers, linetypes, styles, nested blocks) are matched by name there, or copied too. A block definition that
        /// exists already is kept (Ignore) or gets the copied content (Replace); references to it stay valid.
        /// </summary>
        public void WblockCloneObjects(ObjectIdCollection identifiers, ObjectId id, IdMapping mapping, DuplicateRecordCloning cloning, bool deferTranslation)
        {
            var dest = id.Database;
            var map = new Dictionary<DBObject, DBObject>(ReferenceEqualityComparer.Instance);
            foreach (var srcId in identifiers)
            {
                var src = srcId.obj;
                var existing = id.obj is SymbolTable t && src is SymbolTableRecord r ? t.Find(r.Name) : null;
                if (existing != null && cloning != DuplicateRecordCloning.Replace) { map[src] = existing; continue; }
                var copy = CloneTree(src, id.obj, dest, map);
                if (existing == null) { if (id.obj is SymbolTable table) table.Records.Add(copy.ObjectId); continue; }
                foreach (var child in DrawingText.Owned(existing)) child.Erase(true);
                DrawingText.CopyFields(copy, existing, keepIdentity: true);
                foreach (var child in DrawingText.Owned(copy)) child.Owner = existing.ObjectId;
                dest.objects.Remove(copy.handle);
                copy.erased = true;
                map[src] = existing;
            }
            foreach (var c in map.Values.ToList()) DrawingText.MapIds(c, x => Translate(x, dest, map));
            foreach (var p in map) mapping?.pairs.TryAdd(p.Key.ObjectId, p.Value.ObjectId);
        }

        private static DBObject CloneTree(DBObject src, DBObject owner, Database dest, Dictionary<DBObject, DBObject> map)
        {
            var c = DrawingText.Copy(src);
            c.db = null;
            dest.Add(c, owner);
            map[src] = c;
            if (c is Entity e) { Ensure(dest, e.Layer, d => d.LayerTableId, src.db); Ensure(dest, e.linetype, d => d.LinetypeTableId, src.db); }
            foreach (var child in DrawingText.Owned(src)) CloneTree(child, c, dest, map);
            return c;
        }

        private static ObjectId Translate(ObjectId x, Database dest, Dictionary<DBObject, DBObject> map)
        {
            if (x.IsNull || x.obj.db == dest) return x;
            if (map.TryGetValue(x.obj, out var c)) return c.ObjectId;
            if (x.obj is SymbolTableRecord r && r.OwnerObject is SymbolTable src)
            {
                var table = (SymbolTable)dest.objects.Values.First(o => o.GetType() == src.GetType());
                var found = table.Find(r.Name);
                if (found != null) return found.ObjectId;
                var copy = CloneTree(r, table, dest, map);
                table.Records.Add(copy.ObjectId);
                DrawingText.MapIds(copy, y => Translate(y, dest, map));
                return copy.ObjectId;
            }
            return ObjectId.Null;
        }

        private static void Ensure(Database dest, string name, Func<Database, ObjectId> tableOf, Database src)
        {
            var table = (SymbolTable)tableOf(dest).obj;
            if (string.IsNullOrEmpty(name) || table == null || table.Has(name)) return;
            var srcRecord = ((SymbolTable)tableOf(src).obj)?.Find(name);
            var r = srcRecord != null ? (SymbolTableRecord)DrawingText.Copy(srcRecord) : (SymbolTableRecord)Activator.CreateInstance(table.RecordType);
            r.db = null;
            r.Name = name;
            table.Add(r);
        }

        private static readonly string[] standardLinetypes = { "BORDER", "CENTER", "DASHDOT", "DASHED", "DASHED2", "DASHEDX2", "DIVIDE", "DOT", "HIDDEN", "PHANTOM" };

        /// <summary>Loads a linetype of the standard linetype files (acad.lin, acadiso.lin); "*" loads them all.</summary>
        public void LoadLineTypeFile(string lineTypeName, string fileName)
        {
            var table = (SymbolTable)LinetypeTableId.obj;
            foreach (var n in lineTypeName == "*" ? standardLinetypes : new[] { lineTypeName.ToUpperInvariant() })
            {
                if (!standardLinetypes.Contains(n)) throw new Exception(ErrorStatus.UndefinedLineType);
                if (!table.Has(n)) table.Add(new LinetypeTableRecord { Name = n });
            }
        }

        internal void Clear()
        {
            objects.Clear();
            nextHandle = 1;
        }
    }

    public sealed class TransactionManager
    {
        private readonly Database db;
        private readonly List<Transaction> stack = new List<Transaction>();
        internal TransactionManager(Database db) { this.db = db; }
        public Transaction TopTransaction => stack.LastOrDefault();
        public Transaction StartTransaction() { var t = new Transaction(this, db); stack.Add(t); return t; }
        internal void Pop(Transaction t) => stack.Remove(t);
    }

    /// <summary>
    /// Keeps a copy of each object it opens and the objects added while it runs. Abort (or Dispose without Commit) puts
    /// the copies back and drops the added objects; a nested Commit hands both to the outer transaction.
    /// </summary>
    public class Transaction : RXObject
    {
        private readonly TransactionManager manager;
        private readonly Database db;
        internal readonly Dictionary<DBObject, DBObject> saved = new Dictionary<DBObject, DBObject>(ReferenceEqualityComparer.Instance);
        internal readonly List<DBObject> added = new List<DBObject>();
        internal readonly HashSet<DBObject> written = new HashSet<DBObject>(ReferenceEqualityComparer.Instance);
        private bool done;
        internal Transaction(TransactionManager manager, Database db) { this.manager = manager; this.db = db; }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased = false, bool forceOpenOnLockedLayer = false)
        {
            var o = id.obj ?? throw new Exception(ErrorStatus.NullObjectId);
            if (o.erased && !openErased) throw new Exception(ErrorStatus.WasErased);
            if (mode == OpenMode.ForWrite && !forceOpenOnLockedLayer && o is Entity e && e.IsOnLockedLayer) throw new Exception(ErrorStatus.OnLockedLayer);
            Keep(o);
            if (mode == OpenMode.ForWrite) written.Add(o);
            return o;
        }

        internal void Keep(DBObject o) { if (!saved.ContainsKey(o)) saved[o] = DrawingText.Copy(o); }

        /// <summary>
        /// Beyond this check, the call does nothing in this stub, and add set to false is ignored.
        /// The object is tracked for abort when Database.Add puts it in the top transaction,
        /// whereas AutoCAD adds the object to the transaction here, or takes it out on false.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (add && obj.db == null) throw new Exception(ErrorStatus.InvalidInput);
        }

        public void Commit() => Finish(true);
        public void Abort() => Finish(false);
        public override void Dispose() => Finish(false);

        private void Finish(bool commit)
        {
            if (done) return;
            done = true;
            manager.Pop(this);
            if (!commit)
            {
                foreach (var p in saved) DrawingText.CopyFields(p.Value, p.Key, keepIdentity: false);
                foreach (var o in added) { o.erased = true; db.objects.Remove(o.handle); }
                return;
            }
            var outer = manager.TopTransaction;
            if (outer != null)
            {
                foreach (var p in saved) outer.saved.TryAdd(p.Key, p.Value);
                outer.added.AddRange(added);
                outer.written.UnionWith(written);
                return;
            }
            foreach (var o in written) if (!o.erased && !added.Contains(o)) db.RaiseModified(o);
        }
    }

    /// <summary>
    /// Base of everything kept in a drawing. The stand-in saves an object's fields (see DrawingText), so the state of
    /// each type lives in its fields.
    /// </summary>
    public abstract class DBObject : Drawable
    {
        [NotSaved] internal Database db;
        [NotSaved] internal long handle;
        [NotSaved] internal bool erased;
        internal ObjectId Owner;
        internal ObjectId ExtDict;
        internal List<string> contexts = new List<string>();

        public ObjectId ObjectId => db == null ? ObjectId.Null : new ObjectId(this);
        public ObjectId Id => ObjectId;
        public Handle Handle => new Handle(handle);
        internal DBObject OwnerObject => Owner.obj;
        public ObjectId ExtensionDictionary => ExtDict;

        public void CreateExtensionDictionary()
        {
            if (!ExtDict.IsNull) return;
            var d = new DBDictionary();
            (db ?? throw new Exception(ErrorStatus.InvalidInput)).Add(d, this);
            ExtDict = d.ObjectId;
        }

        public void ReleaseExtensionDictionary()
        {
            if (ExtDict.IsNull) return;
            ExtDict.obj.Erase(true);
            ExtDict = ObjectId.Null;
        }

        public void UpgradeOpen() => db?.TransactionManager.TopTransaction?.written.Add(this);
        /// <summary>
        /// Unlike AutoCAD, which needs the object open for write, this stub erases it in any open
        /// state, copies it for abort and counts it as written in the top transaction.
        /// </summary>
        public void Erase(bool erasing)
        {
            db?.TransactionManager.TopTransaction?.Keep(this);
            db?.TransactionManager.TopTransaction?.written.Add(this);
            foreach (var child in DrawingText.Owned(this)) child.Erase(erasing);
            erased = erasing;
        }

        /// <summary>A copy that belongs to no drawing.</summary>
        public override object Clone()
        {
            var c = DrawingText.Copy(this);
            c.db = null; c.handle = 0; c.Owner = ObjectId.Null; c.ExtDict = ObjectId.Null;
            return c;
        }

        /// <summary>The object and what it owns (attributes, extension dictionary, Xrecords...) as the stand-in's drawing text.</summary>
        public override string ToString() => DrawingText.Describe(this);
    }

    public abstract class SymbolTable : DBObject, IEnumerable
    {
        internal List<ObjectId> Records = new List<ObjectId>();
        internal abstract Type RecordType { get; }
        internal SymbolTableRecord Find(string name) => Records.Where(i => !i.IsErased).Select(i => (SymbolTableRecord)i.obj)
            .FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
        public bool Has(string key) => Find(key) != null;
        public ObjectId this[string key] => Find(key)?.ObjectId ?? throw new Exception(ErrorStatus.KeyNotFound);
        public ObjectId Add(SymbolTableRecord value)
        {
            if (string.IsNullOrEmpty(value.Name) || Has(value.Name)) throw new Exception(ErrorStatus.DuplicateKey);
            (db ?? throw new Exception(ErrorStatus.InvalidInput)).Add(value, this);
            Records.Add(value.ObjectId);
            return value.ObjectId;
        }
        public IEnumerator GetEnumerator() => Records.Where(i => !i.IsErased).GetEnumerator();
    }

    public sealed class BlockTable : SymbolTable { internal override Type RecordType => typeof(BlockTableRecord); }
    public sealed class LayerTable : SymbolTable { internal override Type RecordType => typeof(LayerTableRecord); }
    public sealed class LinetypeTable : SymbolTable { internal override Type RecordType => typeof(LinetypeTableRecord); }
    public sealed class TextStyleTable : SymbolTable { internal override Type RecordType => typeof(TextStyleTableRecord); }
    public sealed class DimStyleTable : SymbolTable { internal override Type RecordType => typeof(DimStyleTableRecord); }

    public abstract class SymbolTableRecord : DBObject
    {
        public string Name { get; set; }
    }

    public class LayerTableRecord : SymbolTableRecord
    {
        public bool IsLocked { get; set; }
    }

    public class LinetypeTableRecord : SymbolTableRecord { }

    public class TextStyleTableRecord : SymbolTableRecord
    {
        internal string TypeFace = "";
        /// <summary>
        /// Only the typeface is kept: bold, italic, character set and pitch given to the setter are
        /// dropped, and the getter always reads them back as false and 0.
        /// </summary>
        public FontDescriptor Font
        {
            get => new FontDescriptor(TypeFace, false, false, 0, 0);
            set => TypeFace = value.TypeFace;
        }
    }

    public class DimStyleTableRecord : SymbolTableRecord { }

    /// <summary>A view (not kept in a table by the stand-in): what the editor shows.</summary>
    public class ViewTableRecord : SymbolTableRecord
    {
        public Point2d CenterPoint { get; set; }
        public double Height { get; set; } = 100;
        public double Width { get; set; } = 160;
        public Point3d Target { get; set; }
        public Vector3d ViewDirection { get; set; } = Vector3d.ZAxis;
        public double ViewTwist { get; set; }
    }

    public struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    /// <summary>Named entries (keys are case-insensitive) of owned objects.</summary>
    public class DBDictionary : DBObject, IEnumerable
    {
        internal struct Entry { public string Key; public ObjectId Id; }
        internal List<Entry> Entries = new List<Entry>();
        private int IndexOf(string key) => Entries.FindIndex(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase) && !e.Id.IsErased);
        public int Count => Entries.Count(e => !e.Id.IsErased);
        public bool Contains(string entryName) => IndexOf(entryName) >= 0;
        public ObjectId GetAt(string entryName) { int i = IndexOf(entryName); return i >= 0 ? Entries[i].Id : throw new Exception(ErrorStatus.KeyNotFound); }
        public ObjectId SetAt(string searchKey, DBObject newValue)
        {
            if (newValue.db == null) (db ?? throw new Exception(ErrorStatus.InvalidInput)).Add(newValue, this);
            else newValue.Owner = ObjectId;
            int i = IndexOf(searchKey);
            if (i >= 0) { Entries[i].Id.obj.Erase(true); Entries[i] = new Entry { Key = searchKey, Id = newValue.ObjectId }; }
            else Entries.Add(new Entry { Key = searchKey, Id = newValue.ObjectId });
            return newValue.ObjectId;
        }
        /// <summary>Takes the entry out; the stand-in erases the object it named, which nothing owns any more.</summary>
        public ObjectId Remove(string key)
        {
            int i = IndexOf(key);
            if (i < 0) throw new Exception(ErrorStatus.KeyNotFound);
            var id = Entries[i].Id;
            Entries.RemoveAt(i);
            id.obj.Erase(true);
            return id;
        }
        public IEnumerator GetEnumerator() => Entries.Where(e => !e.Id.IsErased).Select(e => new DBDictionaryEntry(e.Key, e.Id)).GetEnumerator();
    }

    public class Xrecord : DBObject
    {
        internal List<TypedValue> Values = new List<TypedValue>();
        public ResultBuffer Data
        {
            get => new ResultBuffer(Values.ToArray());
            set => Values = value?.AsArray().ToList() ?? new List<TypedValue>();
        }
    }

    public class MlineStyle : DBObject
    {
        public string Name { get; set; }
    }

    public class MLeaderStyle : DBObject
    {
        public string Name { get; set; }
        public double Scale { get; set; } = 1;
        internal double TextHeight = 2.5;
        /// <summary>The text new leaders start from (a copy each time).</summary>
        public MText DefaultMText => new MText { TextHeight = TextHeight, Contents = "" };
    }

    public class TableStyle : DBObject
    {
        internal List<string> Settings = new List<string>();
        public string Name { get; set; }
        /// <summary>
        /// These setters only append a text line to Settings and change no cell formatting, unlike
        /// the AutoCAD methods, which set the style's cell properties.
        /// </summary>
        public void SetMargin(CellMargins nMargins, double fMargin, string cellStyle) => Settings.Add($"Margin {cellStyle} {nMargins}={fMargin}");
        public void SetGridLineWeight(LineWeight lineWeight, int gridLineTypes, int rowTypes) => Settings.Add($"GridLineWeight {gridLineTypes} {rowTypes}={lineWeight}");
        public void SetTextStyle(ObjectId id, int rowTypes) => Settings.Add($"TextStyle {rowTypes}={id.Handle}");
        public void SetTextHeight(double height, int rowTypes) => Settings.Add($"TextHeight {rowTypes}={height}");
        public void SetAlignment(CellAlignment alignment, int rowTypes) => Settings.Add($"Alignment {rowTypes}={alignment}");
        /// <summary>Puts the style in the drawing's table style dictionary under the name.</summary>
        public ObjectId PostTableStyleToDatabase(Database database, string styleName)
        {
            Name = styleName;
            return ((DBDictionary)database.TableStyleDictionaryId.obj).SetAt(styleName, this);
        }
    }
}
