// Stand-in for the CAD host: the plain text form in which the stand-in reads and writes drawings (a DWG reader can't
// be had), and the field-wise copying that transactions and block cloning use.
//
// One line per object, owned objects indented under their owner:
//   Type <TAB> handle (hex) <TAB> Field=value <TAB> Field=value ...
// Only fields that differ from a new object's are written. Values: numbers invariant, points "x,y[,z]", ids as the
// handle of the object they name, lists "a|b|c", list items with several parts "p1~p2"; in text, \ | ~ tab and line
// breaks are written \\ \| \~ \t \n \r. The first object line "Database 0 ..." holds the drawing's header variables.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>Marks a field the drawing text leaves out.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NotSavedAttribute : Attribute { }

    /// <summary>
    /// Saves and loads a drawing as text, and copies objects field by field, all by reflection over
    /// each type's fields, cached per type. Write puts the header first. It then writes every
    /// unerased object that has no owner, in handle order, and nests under each object the objects
    /// it owns; Owned finds those through id fields whose target names this object as Owner. Only
    /// fields that differ from a cached blank instance are written. Read clears the database and
    /// creates every object with its handle before it sets any field, so an id may name an object
    /// that appears later in the text.
    /// </summary>
    internal static class DrawingText
    {
        private const BindingFlags Inst = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> allFields = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> savedFields = new ConcurrentDictionary<Type, FieldInfo[]>();
        private static readonly ConcurrentDictionary<Type, object> blanks = new ConcurrentDictionary<Type, object>();

        private static FieldInfo[] AllFields(Type t) => allFields.GetOrAdd(t, x =>
        {
            var list = new List<FieldInfo>();
            for (var y = x; y != null && y != typeof(object); y = y.BaseType) list.AddRange(y.GetFields(Inst));
            return list.ToArray();
        });

        private static bool IsAtom(Type t) => t == typeof(string) || t.IsPrimitive || t.IsEnum || t == typeof(Point2d) || t == typeof(Point3d)
            || t == typeof(Vector3d) || t == typeof(Scale3d) || t == typeof(ObjectId) || t == typeof(Colors.Color) || t == typeof(TypedValue);
        private static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        private static Type Item(Type t) => t.GetGenericArguments()[0];

        /// <summary>The fields a drawing file keeps: plain values and lists of them (or of small structs of them).</summary>
        private static FieldInfo[] Saved(Type t) => savedFields.GetOrAdd(t, x => AllFields(x).Where(f => !f.IsDefined(typeof(NotSavedAttribute))
            && (IsAtom(f.FieldType) || IsList(f.FieldType) && (IsAtom(Item(f.FieldType)) || Item(f.FieldType).IsValueType))).ToArray());

        private static string Key(FieldInfo f)
        {
            var n = f.Name.StartsWith("<") ? f.Name.Substring(1, f.Name.IndexOf('>') - 1) : f.Name;
            return char.ToUpperInvariant(n[0]) + n.Substring(1);
        }

        // ---- copying ----

        /// <summary>Field-wise copy; lists are copied, not shared.</summary>
        internal static T Copy<T>(T o) where T : class
        {
            var c = memberwiseClone.Invoke(o, null);
            foreach (var f in AllFields(o.GetType()))
                if (IsList(f.FieldType) && f.GetValue(o) is IList l) f.SetValue(c, Activator.CreateInstance(f.FieldType, l));
            return (T)c;
        }

        internal static void CopyFields(object from, object to, bool keepIdentity)
        {
            foreach (var f in AllFields(to.GetType()))
                if (!keepIdentity || f.Name != nameof(DBObject.db) && f.Name != nameof(DBObject.handle) && f.Name != nameof(DBObject.Owner))
                    f.SetValue(to, f.GetValue(from));
        }

        /// <summary>Replaces every id held in the object's kept fields by what <paramref name="map"/> gives for it.</summary>
        internal static void MapIds(object o, Func<ObjectId, ObjectId> map)
        {
            foreach (var f in Saved(o.GetType()))
            {
                var v = f.GetValue(o);
                if (v is ObjectId id) f.SetValue(o, map(id));
                else if (v is IList list && (!IsAtom(Item(f.FieldType)) || Item(f.FieldType) == typeof(ObjectId)))
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] is ObjectId x) { list[i] = map(x); continue; }
                        var boxed = list[i];
                        foreach (var sf in AllFields(boxed.GetType()).Where(sf => sf.FieldType == typeof(ObjectId)))
                            sf.SetValue(boxed, map((ObjectId)sf.GetValue(boxed)));
                        list[i] = boxed;
                    }
            }
        }

        /// <summary>The objects this one owns (entities of a block, records of a table, entries, attributes, its extension dictionary).</summary>
        internal static List<DBObject> Owned(DBObject o)
        {
            var found = new List<DBObject>();
            if (o.db == null) return found;
            MapIds(o, id =>
            {
                if (!id.IsNull && !id.obj.erased && id.obj.Owner.obj == o && !found.Contains(id.obj)) found.Add(id.obj);
                return id;
            });
            return found;
        }

        // ---- values ----

        private static string Esc(string s) => s.Replace("\\", "\\\\").Replace("|", "\\|").Replace("~", "\\~").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unesc(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }

        private static List<string> Split(string s, char sep)
        {
            var parts = new List<string>();
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length) sb.Append(s[i]).Append(s[++i]);
                else if (s[i] == sep) { parts.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(s[i]);
            }
            parts.Add(sb.ToString());
            return parts;
        }

        private static string D(double d) => d.ToString("R", Inv);

        private static string EncAtom(object v) => v switch
        {
            null => "",
            string s => Esc(s),
            double d => D(d),
            Point2d p => $"{D(p.X)},{D(p.Y)}",
            Point3d p => $"{D(p.X)},{D(p.Y)},{D(p.Z)}",
            Vector3d p => $"{D(p.X)},{D(p.Y)},{D(p.Z)}",
            Scale3d p => $"{D(p.X)},{D(p.Y)},{D(p.Z)}",
            ObjectId id => id.IsNull ? "" : id.Handle.ToString(),
            TypedValue tv => $"{tv.TypeCode}:{tv.Value?.GetType().Name}:{EncAtom(tv.Value)}",
            IFormattable f => f.ToString(null, Inv),
            _ => Esc(v.ToString())
        };

        private static object DecAtom(string s, Type t, Database db)
        {
            double[] N() => s.Split(',').Select(x => double.Parse(x, Inv)).ToArray();
            if (t == typeof(string)) return Unesc(s);
            if (t.IsEnum) return Enum.Parse(t, s);
            if (t == typeof(Point2d)) { var n = N(); return new Point2d(n[0], n[1]); }
            if (t == typeof(Point3d)) { var n = N(); return new Point3d(n[0], n[1], n.Length > 2 ? n[2] : 0); }
            if (t == typeof(Vector3d)) { var n = N(); return new Vector3d(n[0], n[1], n[2]); }
            if (t == typeof(Scale3d)) { var n = N(); return new Scale3d(n[0], n[1], n[2]); }
            if (t == typeof(Colors.Color)) return s == "" ? null : Colors.Color.Parse(s);
            if (t == typeof(ObjectId))
                return s == "" ? ObjectId.Null : db.objects.TryGetValue(Convert.ToInt64(s, 16), out var o) ? o.ObjectId : throw new Exception("eUnknownHandle", s);
            if (t == typeof(TypedValue))
            {
                var p = s.Split(':', 3);
                var vt = p[1] == "" ? null : typeof(string).Assembly.GetType("System." + p[1]) ?? typeof(Point3d).Assembly.GetTypes().First(x => x.Name == p[1]);
                return new TypedValue(short.Parse(p[0], Inv), vt == null ? null : DecAtom(p[2], vt, db));
            }
            return Convert.ChangeType(s, t, Inv);
        }

        private static string Enc(object v, Type t)
        {
            if (!IsList(t)) return EncAtom(v);
            var it = Item(t);
            return string.Join("|", ((IList)v).Cast<object>().Select(e => IsAtom(it) ? EncAtom(e) : string.Join("~", AllFields(it).Select(f => EncAtom(f.GetValue(e))))));
        }

        private static object Dec(string s, Type t, Database db)
        {
            if (!IsList(t)) return DecAtom(s, t, db);
            var list = (IList)Activator.CreateInstance(t);
            var it = Item(t);
            if (s == "") return list;
            foreach (var e in Split(s, '|'))
            {
                if (IsAtom(it)) { list.Add(DecAtom(e, it, db)); continue; }
                var boxed = Activator.CreateInstance(it);
                var parts = Split(e, '~');
                var fs = AllFields(it);
                for (int i = 0; i < fs.Length && i < parts.Count; i++) fs[i].SetValue(boxed, DecAtom(parts[i], fs[i].FieldType, db));
                list.Add(boxed);
            }
            return list;
        }

        // ---- lines ----

        private static object Blank(Type t) => blanks.GetOrAdd(t, x => x == typeof(Database) ? new Database(false, true) : Activator.CreateInstance(x, true));

        private static string Fields(object o)
        {
            var blank = Blank(o.GetType());
            return string.Concat(Saved(o.GetType()).Select(f => (v: Enc(f.GetValue(o), f.FieldType), b: Enc(f.GetValue(blank), f.FieldType), f))
                .Where(x => x.v != x.b).Select(x => $"\t{Key(x.f)}={x.v}"));
        }

        internal static string Line(DBObject o) => $"{o.GetType().Name}\t{o.Handle}{Fields(o)}";

        private static void Tree(DBObject o, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).AppendLine(Line(o));
            foreach (var c in Owned(o)) Tree(c, depth + 1, sb);
        }

        /// <summary>The object and all it owns, as drawing text.</summary>
        internal static string Describe(DBObject o) { var sb = new StringBuilder(); Tree(o, 0, sb); return sb.ToString(); }

        internal static string Write(Database db)
        {
            var sb = new StringBuilder("# drawing text of the CAD host stand-in\n");
            sb.AppendLine($"Database\t0{Fields(db)}");
            foreach (var o in db.objects.Values.Where(o => !o.erased && o.Owner.IsNull).OrderBy(o => o.handle)) Tree(o, 0, sb);
            return sb.ToString();
        }

        internal static void Read(Database db, string[] lines)
        {
            db.Clear();
            var pending = new List<(object target, string[] fields)>();
            foreach (var raw in lines)
            {
                var line = raw.TrimStart(' ').TrimEnd('\r');
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var parts = line.Split('\t');
                if (parts[0] == nameof(Database)) { pending.Add((db, parts.Skip(2).ToArray())); continue; }
                var type = typeof(DBObject).Assembly.GetType(typeof(DBObject).Namespace + "." + parts[0]) ?? throw new Exception("eInvalidInput", "unknown object type " + parts[0]);
                var o = (DBObject)Activator.CreateInstance(type, true);
                o.db = db;
                o.handle = Convert.ToInt64(parts[1], 16);
                db.objects.Add(o.handle, o);
                pending.Add((o, parts.Skip(2).ToArray()));
            }
            db.nextHandle = db.objects.Keys.DefaultIfEmpty(0).Max() + 1;
            foreach (var (target, fields) in pending)
                foreach (var kv in fields)
                {
                    int eq = kv.IndexOf('=');
                    var f = Saved(target.GetType()).FirstOrDefault(x => Key(x) == kv.Substring(0, Math.Max(eq, 0)))
                        ?? throw new Exception("eInvalidInput", $"{target.GetType().Name} has no field '{kv}'");
                    f.SetValue(target, Dec(kv.Substring(eq + 1), f.FieldType, db));
                }
        }
    }
}
