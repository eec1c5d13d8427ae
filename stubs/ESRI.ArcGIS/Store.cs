// Stand-in for ArcObjects' data storage: how this library keeps tables and feature classes on
// disk (shapefiles and dBASE tables, through NetTopologySuite.IO.Esri.Shapefile) and in memory,
// how it resolves the paths the tool builds, and how it evaluates attribute where clauses.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geometry;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    internal static class Store
    {
        internal const string InMemory = "in_memory";
        /// <summary>Feature classes and tables of the in_memory workspace, by name.</summary>
        internal static readonly Dictionary<string, Table> Memory = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        /// <summary>Bumped whenever a dataset is deleted or made anew, so older layers on it go invalid.</summary>
        private static readonly Dictionary<string, int> s_generation = new Dictionary<string, int>();
        private static readonly List<Table> s_dirty = new List<Table>();
        private static readonly Dictionary<string, Table> s_open = new Dictionary<string, Table>();

        /// <summary>A path with either kind of separator, in this system's form.</summary>
        internal static string Norm(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            string p = path.Trim().Replace('\\', '/');
            while (p.Contains("//")) p = p.Replace("//", "/");
            if (p.Length > 1 && p.EndsWith("/")) p = p.Substring(0, p.Length - 1);
            return p;
        }

        internal static bool IsMemory(string folder)
        {
            return string.Equals(Norm(folder), InMemory, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Splits "folder/name.ext" into its folder and its name without the extension.</summary>
        internal static void Split(string path, out string folder, out string name)
        {
            string p = Norm(path);
            int i = p.LastIndexOf('/');
            folder = i < 0 ? "" : (i == 0 ? "/" : p.Substring(0, i));
            name = StripExt(i < 0 ? p : p.Substring(i + 1));
        }

        internal static string StripExt(string name)
        {
            foreach (string ext in new[] { ".shp", ".dbf" })
                if (name.EndsWith(ext, StringComparison.OrdinalIgnoreCase)) return name.Substring(0, name.Length - ext.Length);
            return name;
        }

        /// <summary>The file or folder in folder whose name matches, ignoring case; null if none.</summary>
        internal static string Find(string folder, string fileName)
        {
            folder = Norm(folder);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return null;
            string exact = folder + "/" + fileName;
            if (File.Exists(exact) || Directory.Exists(exact)) return exact;
            foreach (string entry in Directory.EnumerateFileSystemEntries(folder))
                if (string.Equals(Path.GetFileName(entry), fileName, StringComparison.OrdinalIgnoreCase)) return Norm(entry);
            return null;
        }

        internal static bool ShapefileExists(string folder, string name)
        {
            return IsMemory(folder) ? Memory.ContainsKey(name) && Memory[name] is FeatureClass : Find(folder, StripExt(name) + ".shp") != null;
        }

        internal static bool TableExists(string folder, string name)
        {
            if (IsMemory(folder)) return Memory.ContainsKey(name) && !(Memory[name] is FeatureClass);
            name = StripExt(name);
            return Find(folder, name + ".dbf") != null && Find(folder, name + ".shp") == null;
        }

        internal static string Key(string folder, string name)
        {
            return (Norm(folder) + "/" + StripExt(name)).ToLowerInvariant();
        }

        internal static int Generation(string key)
        {
            int g;
            return s_generation.TryGetValue(key, out g) ? g : 0;
        }

        internal static void Bump(string key) { s_generation[key] = Generation(key) + 1; }

        internal static void MarkDirty(Table t) { if (!s_dirty.Contains(t)) s_dirty.Add(t); }

        /// <summary>Writes the edits still held in memory, before anything is read from disk.</summary>
        internal static void Flush()
        {
            var dirty = s_dirty.ToArray();
            s_dirty.Clear();
            foreach (Table t in dirty) t.Save();
        }

        /// <summary>The files that make up a shapefile or a dBASE table.</summary>
        internal static IEnumerable<string> Parts(string folder, string name)
        {
            folder = Norm(folder);
            if (!Directory.Exists(folder)) yield break;
            name = StripExt(name);
            foreach (string file in Directory.GetFiles(folder))
            {
                string f = Path.GetFileName(file);
                int dot = f.IndexOf('.');
                if (dot > 0 && string.Equals(f.Substring(0, dot), name, StringComparison.OrdinalIgnoreCase))
                    yield return Norm(file);
            }
        }

        internal static void DeleteFiles(string folder, string name)
        {
            foreach (string f in Parts(folder, name).ToList()) File.Delete(f);
            Bump(Key(folder, name));
        }

        #region shapefile and dBASE reading and writing

        internal static Table Load(string folder, string name)
        {
            Flush();
            folder = Norm(folder);
            name = StripExt(name);
            if (IsMemory(folder))
            {
                Table m;
                if (!Memory.TryGetValue(name, out m)) throw new ArgumentException("Dataset " + name + " does not exist in in_memory.");
                return m;
            }
            // Like a workspace, the store hands out one object per dataset, so that every holder
            // sees the edits of the others; a dataset changed on disk since is read again.
            Table open;
            if (s_open.TryGetValue(Key(folder, name), out open) && open.Exists && open.Stamp == Stamp(open)) return open;
            string shp = Find(folder, name + ".shp");
            Table t = shp != null ? LoadShapefile(folder, shp) : null;
            string dbf = t == null ? Find(folder, name + ".dbf") : null;
            if (dbf != null) t = LoadDbf(folder, dbf);
            if (t == null) throw new FileNotFoundException("Dataset " + name + " does not exist in " + folder + ".");
            Opened(t);
            return t;
        }

        /// <summary>Records a dataset as the one open object on its files, as they now stand.</summary>
        internal static void Opened(Table t)
        {
            t.Stamp = Stamp(t);
            s_open[t.Key] = t;
        }

        private static string Stamp(Table t)
        {
            var file = new FileInfo(Find(t.Folder, t.DatasetName + (t is FeatureClass ? ".shp" : ".dbf")) ?? "/");
            return file.Exists ? file.LastWriteTimeUtc.Ticks + "/" + file.Length : null;
        }

        private static FeatureClass LoadShapefile(string folder, string shp)
        {
            string name = Path.GetFileNameWithoutExtension(shp);
            var fc = new FeatureClass(folder, name, esriGeometryType.esriGeometryNull);
            string prj = Find(folder, name + ".prj");
            fc.Prj = prj == null ? null : File.ReadAllText(prj);
            using (var reader = Shapefile.OpenRead(shp))
            {
                fc.ShapeTypeValue = ToEsri(reader.ShapeType);
                var fields = reader.Fields.ToList();
                foreach (DbfField f in fields) fc.FieldList.Add(ToField(f));
                int oid = 0;
                while (reader.Read())
                {
                    var values = new object[fc.FieldList.Count];
                    values[0] = oid;
                    values[1] = reader.Geometry;
                    for (int i = 0; i < fields.Count; i++) values[i + 2] = Value(fields[i]);
                    fc.RowList.Add(new Row(fc, values));
                    oid++;
                }
            }
            fc.Loaded();
            return fc;
        }

        private static Table LoadDbf(string folder, string dbf)
        {
            var t = new Table(folder, Path.GetFileNameWithoutExtension(dbf));
            using (var reader = new DbfReader(dbf))
            {
                var fields = reader.Fields.ToList();
                foreach (DbfField f in fields) t.FieldList.Add(ToField(f));
                int oid = 0;
                bool deleted;
                while (reader.Read(out deleted))
                {
                    if (deleted) continue;
                    var values = new object[t.FieldList.Count];
                    values[0] = oid++;
                    for (int i = 0; i < fields.Count; i++) values[i + 1] = Value(fields[i]);
                    t.RowList.Add(new Row(t, values));
                }
            }
            t.Loaded();
            return t;
        }

        private static object Value(DbfField f)
        {
            object v = f.Value;
            if (v is string) v = ((string)v).TrimEnd();
            return v;
        }

        private static Field ToField(DbfField f)
        {
            esriFieldType type;
            if (f is DbfCharacterField) type = esriFieldType.esriFieldTypeString;
            else if (f is DbfNumericInt32Field) type = f.Length <= 5 ? esriFieldType.esriFieldTypeSmallInteger : esriFieldType.esriFieldTypeInteger;
            else if (f is DbfDateField) type = esriFieldType.esriFieldTypeDate;
            else if (f is DbfLogicalField) type = esriFieldType.esriFieldTypeString;
            else type = esriFieldType.esriFieldTypeDouble;
            return new Field(f.Name, type, f.Length);
        }

        private static DbfField ToDbf(IField f)
        {
            switch (f.Type)
            {
                case esriFieldType.esriFieldTypeSmallInteger: return new DbfNumericInt32Field(f.Name, 5);
                case esriFieldType.esriFieldTypeInteger: return new DbfNumericInt32Field(f.Name, 9);
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble: return new DbfNumericDoubleField(f.Name, 19, 8);
                case esriFieldType.esriFieldTypeDate: return new DbfDateField(f.Name, 8);
                default: return new DbfCharacterField(f.Name, Math.Max(1, Math.Min(254, f.Length > 0 ? f.Length : 50)));
            }
        }

        private static object DbfValue(IField f, object v)
        {
            if (v == null || v is DBNull) return null;
            switch (f.Type)
            {
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeInteger: return (int?)Convert.ToInt32(v, CultureInfo.InvariantCulture);
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble: return (double?)Convert.ToDouble(v, CultureInfo.InvariantCulture);
                case esriFieldType.esriFieldTypeDate: return (DateTime?)Convert.ToDateTime(v, CultureInfo.InvariantCulture);
                default: return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        internal static void Write(Table t)
        {
            string folder = Norm(t.Folder);
            Directory.CreateDirectory(folder);
            foreach (string f in Parts(folder, t.DatasetName).ToList()) File.Delete(f);
            var attributes = t.FieldList.Where(f => f.Type != esriFieldType.esriFieldTypeOID && f.Type != esriFieldType.esriFieldTypeGeometry).ToList();
            var dbfFields = attributes.Select(ToDbf).ToArray();
            var fc = t as FeatureClass;
            if (fc != null)
            {
                var options = new NetTopologySuite.IO.Esri.Shapefiles.Writers.ShapefileWriterOptions(ToNts(fc.ShapeTypeValue), dbfFields);
                options.Projection = fc.Prj;
                using (var writer = Shapefile.OpenWrite(folder + "/" + t.DatasetName + ".shp", options))
                {
                    int shape = fc.ShapeIndex;
                    foreach (Row r in t.RowList)
                    {
                        var g = r.Values[shape] as Nts.Geometry;
                        // Rows whose shape is null or empty are left out of the written shapefile
                        // in this stub, while ArcGIS keeps such rows as null-shape records. After
                        // a reload, the remaining rows are numbered again from zero, so their
                        // object ids can shift.
                        if (g == null || g.IsEmpty) continue;
                        writer.Geometry = g;
                        SetValues(t, attributes, dbfFields, r);
                        writer.Write();
                    }
                }
            }
            else
            {
                using (var writer = new DbfWriter(folder + "/" + t.DatasetName + ".dbf", dbfFields, null))
                {
                    foreach (Row r in t.RowList)
                    {
                        SetValues(t, attributes, dbfFields, r);
                        writer.Write();
                    }
                }
            }
        }

        private static void SetValues(Table t, List<Field> attributes, DbfField[] dbfFields, Row r)
        {
            for (int i = 0; i < attributes.Count; i++)
                dbfFields[i].Value = DbfValue(attributes[i], r.Values[t.FieldList.IndexOf(attributes[i])]);
        }

        private static esriGeometryType ToEsri(ShapeType s)
        {
            switch (s)
            {
                // Multipoint shapefiles are reported as point feature classes here, unlike ArcGIS,
                // which gives them the multipoint geometry type, and the M and Z shape variants
                // all fold into their plain type.
                case ShapeType.Point: case ShapeType.PointM: case ShapeType.PointZM:
                case ShapeType.MultiPoint: case ShapeType.MultiPointM: case ShapeType.MultiPointZM:
                    return esriGeometryType.esriGeometryPoint;
                case ShapeType.PolyLine: case ShapeType.PolyLineM: case ShapeType.PolyLineZM:
                    return esriGeometryType.esriGeometryPolyline;
                case ShapeType.Polygon: case ShapeType.PolygonM: case ShapeType.PolygonZM:
                    return esriGeometryType.esriGeometryPolygon;
                default: return esriGeometryType.esriGeometryNull;
            }
        }

        private static ShapeType ToNts(esriGeometryType t)
        {
            switch (t)
            {
                case esriGeometryType.esriGeometryPoint: return ShapeType.Point;
                case esriGeometryType.esriGeometryPolyline: return ShapeType.PolyLine;
                // Any geometry type but point and polyline, multipoint among them, is written as a
                // polygon shapefile in this stub, whereas ArcGIS writes a multipoint feature class
                // as a multipoint shapefile.
                default: return ShapeType.Polygon;
            }
        }

        #endregion

        #region where clauses

        /// <summary>
        /// The rows a where clause picks, evaluated by System.Data's expression engine, whose syntax
        /// takes the comparisons, Like, In, And and Or of the clauses built on shapefile data.
        /// </summary>
        internal static List<Row> Select(Table t, string where)
        {
            if (string.IsNullOrWhiteSpace(where)) return new List<Row>(t.RowList);
            var dt = new DataTable { Locale = CultureInfo.InvariantCulture };
            var columns = new List<int>();
            for (int i = 0; i < t.FieldList.Count; i++)
            {
                Field f = t.FieldList[i];
                Type type;
                switch (f.Type)
                {
                    case esriFieldType.esriFieldTypeGeometry: continue;
                    case esriFieldType.esriFieldTypeSmallInteger:
                    case esriFieldType.esriFieldTypeInteger:
                    case esriFieldType.esriFieldTypeOID: type = typeof(int); break;
                    case esriFieldType.esriFieldTypeSingle:
                    case esriFieldType.esriFieldTypeDouble: type = typeof(double); break;
                    case esriFieldType.esriFieldTypeDate: type = typeof(DateTime); break;
                    default: type = typeof(string); break;
                }
                dt.Columns.Add(f.Name, type);
                columns.Add(i);
            }
            var index = dt.Columns.Add("\u0001row", typeof(int));
            for (int r = 0; r < t.RowList.Count; r++)
            {
                var dr = dt.NewRow();
                for (int c = 0; c < columns.Count; c++)
                {
                    object v = t.RowList[r].Values[columns[c]];
                    dr[c] = v == null ? DBNull.Value : Convert.ChangeType(v, dt.Columns[c].DataType, CultureInfo.InvariantCulture);
                }
                dr[index] = r;
                dt.Rows.Add(dr);
            }
            try
            {
                return dt.Select(where).Select(dr => t.RowList[(int)dr[index]]).ToList();
            }
            catch (Exception ex)
            {
                // A clause the System.Data expression engine cannot parse or evaluate raises
                // ArgumentException in this stub, where ArcObjects calls report such failures as
                // COMException.
                throw new ArgumentException("An invalid SQL statement was used: " + where + " (" + ex.Message + ")", ex);
            }
        }

        #endregion
    }
}
