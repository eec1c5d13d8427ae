// Stand-in for ESRI.ArcGIS.Geodatabase and the workspace factories of DataSourcesFile,
// DataSourcesRaster and DataSourcesGDB: fields, rows, cursors, tables and feature classes, their
// names, workspaces, the export operation and the memory relationship join, for real on the
// files (see Store.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriFieldType
    {
        esriFieldTypeSmallInteger = 0,
        esriFieldTypeInteger = 1,
        esriFieldTypeSingle = 2,
        esriFieldTypeDouble = 3,
        esriFieldTypeString = 4,
        esriFieldTypeDate = 5,
        esriFieldTypeOID = 6,
        esriFieldTypeGeometry = 7
    }

    public enum esriDatasetType { esriDTFeatureClass = 5, esriDTTable = 10, esriDTRasterDataset = 12 }

    public enum esriFeatureType { esriFTSimple = 1 }

    public enum esriSelectionResultEnum { esriSelectionResultNew = 0, esriSelectionResultAdd = 1 }

    public enum esriRelCardinality { esriRelCardinalityOneToOne = 1 }

    public interface IField
    {
        string Name { get; }
        esriFieldType Type { get; }
        int Length { get; }
    }

    public interface IFieldEdit
    {
        string Name_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
    }

    public class Field : IField, IFieldEdit
    {
        public Field() { }
        internal Field(string name, esriFieldType type, int length) { Name = name; Type = type; Length = length; }
        public string Name { get; private set; }
        public esriFieldType Type { get; private set; }
        public int Length { get; private set; }
        public string Name_2 { set { Name = value; } }
        public esriFieldType Type_2 { set { Type = value; } }
        public int Length_2 { set { Length = value; } }
        internal Field Copy(string name) { return new Field(name, Type, Length); }
    }

    public class FieldClass : Field { }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        int FindField(string name);
    }

    internal class Fields : IFields
    {
        private readonly List<Field> m_list;
        internal Fields(List<Field> list) { m_list = list; }
        public int FieldCount { get { return m_list.Count; } }
        public IField get_Field(int index) { return m_list[index]; }
        public int FindField(string name) { return m_list.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)); }
    }

    public interface IRow
    {
        IFields Fields { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
        void Store();
        void Delete();
    }

    public interface IFeature : IRow
    {
        IGeometry Shape { get; set; }
    }

    internal class Row : IFeature
    {
        internal readonly Table Owner;
        internal object[] Values;
        internal Row(Table owner, object[] values) { Owner = owner; Values = values; }

        public IFields Fields { get { return Owner.Fields; } }
        internal int OID { get { return Convert.ToInt32(Values[0]); } }
        internal Nts.Geometry Geometry
        {
            get { var fc = Owner as FeatureClass; return fc == null ? null : Values[fc.ShapeIndex] as Nts.Geometry; }
        }

        public object get_Value(int index)
        {
            object v = Values[index];
            if (v is Nts.Geometry) return new Shape((Nts.Geometry)v);
            return v ?? DBNull.Value;
        }

        public void set_Value(int index, object value)
        {
            if (value is IGeometry) value = Geo.ToNts((IGeometry)value);
            Values[index] = value is DBNull ? null : value;
        }

        public IGeometry Shape
        {
            get { var g = Geometry; return g == null ? null : new Shape(g); }
            set { set_Value(((FeatureClass)Owner).ShapeIndex, value); }
        }

        public void Store()
        {
            if (!Owner.RowList.Contains(this)) Owner.RowList.Add(this);
            Owner.Save();
        }

        public void Delete()
        {
            Owner.RowList.Remove(this);
            Owner.Save();
        }
    }

    public interface ICursor
    {
        IRow NextRow();
    }

    public interface IFeatureCursor
    {
        IFeature NextFeature();
        void UpdateFeature(IFeature feature);
    }

    /// <summary>Walks the rows a filter picked; edits are written once the walk is done.</summary>
    internal class Cursor : ICursor, IFeatureCursor
    {
        private readonly Table m_table;
        private readonly List<Row> m_rows;
        private int m_pos = -1;
        internal Cursor(Table table, List<Row> rows) { m_table = table; m_rows = rows; }

        /// <summary>
        /// Edits are written only when the walk steps past the last row, through the store's flush.
        /// ArcObjects writes each update as soon as it is made, so here the edits on a cursor that
        /// is not walked to its end are not written by that cursor.
        /// </summary>
        public IRow NextRow()
        {
            m_pos++;
            if (m_pos < m_rows.Count) return m_rows[m_pos];
            Geodatabase.Store.Flush();
            return null;
        }

        public IFeature NextFeature() { return (IFeature)NextRow(); }
        /// <summary>
        /// The feature passed in is not written here; only its table is marked for the flush at the
        /// cursor's end. This works because the cursor hands out the table's own row objects.
        /// ArcObjects writes the given feature to the dataset at this call.
        /// </summary>
        public void UpdateFeature(IFeature feature) { Geodatabase.Store.MarkDirty(m_table); }
    }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
    }

    public class QueryFilter : IQueryFilter
    {
        public string WhereClause { get; set; }
    }

    public class QueryFilterClass : QueryFilter { }

    public interface ISelectionSet
    {
        int Count { get; }
    }

    internal class SelectionSet : ISelectionSet
    {
        internal readonly HashSet<int> Oids = new HashSet<int>();
        public int Count { get { return Oids.Count; } }
    }

    public interface IName { }

    public interface IDatasetName : IName
    {
        string Name { get; set; }
        IWorkspaceName WorkspaceName { get; set; }
    }

    public interface IFeatureClassName : IName
    {
        esriFeatureType FeatureType { get; set; }
        esriGeometryType ShapeType { get; set; }
        string ShapeFieldName { get; set; }
    }

    public interface ITableName : IName { }

    public interface IWorkspaceName : IName
    {
        string PathName { get; set; }
        string WorkspaceFactoryProgID { get; set; }
    }

    public class WorkspaceName : IWorkspaceName
    {
        public string PathName { get; set; }
        public string WorkspaceFactoryProgID { get; set; }
    }

    public class WorkspaceNameClass : WorkspaceName { }

    public class DatasetName : IDatasetName, IFeatureClassName, ITableName
    {
        /// <summary>The dataset itself, for one that lives only in memory (a join).</summary>
        internal Table Dataset;
        public string Name { get; set; }
        public IWorkspaceName WorkspaceName { get; set; }
        public esriFeatureType FeatureType { get; set; }
        public esriGeometryType ShapeType { get; set; }
        public string ShapeFieldName { get; set; }

        internal Table Open()
        {
            return Dataset ?? Geodatabase.Store.Load(WorkspaceName.PathName, Name);
        }
    }

    public class FeatureClassName : DatasetName { }

    public class TableName : DatasetName { }

    public interface IDataset
    {
        string Name { get; }
        string BrowseName { get; }
        IWorkspace Workspace { get; }
        IName FullName { get; }
        bool CanDelete();
        void Delete();
        bool CanCopy();
        IName Copy(string copyName, IWorkspace copyWorkspace);
        bool CanRename();
        void Rename(string name);
    }

    public interface IGeoDataset
    {
        ISpatialReference SpatialReference { get; }
        IEnvelope Extent { get; }
    }

    public interface IObjectClass { }

    public interface IGeometryDef { }

    public interface ITable
    {
        IFields Fields { get; }
        ICursor Search(IQueryFilter queryFilter, bool recycling);
        ICursor Update(IQueryFilter queryFilter, bool recycling);
        void DeleteSearchedRows(IQueryFilter queryFilter);
        void AddField(IField field);
        void DeleteField(IField field);
        int FindField(string name);
    }

    public interface IFeatureClass : IObjectClass
    {
        IFields Fields { get; }
        esriGeometryType ShapeType { get; }
        string ShapeFieldName { get; }
        esriFeatureType FeatureType { get; }
        string AliasName { get; }
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
        IFeatureCursor Update(IQueryFilter filter, bool recycling);
        IFeature CreateFeature();
        int FeatureCount(IQueryFilter filter);
        void AddField(IField field);
        void DeleteField(IField field);
        int FindField(string name);
    }

    /// <summary>A dBASE table, or the attribute part of a feature class.</summary>
    internal class Table : ITable, IDataset, IObjectClass
    {
        internal string Folder;
        internal string DatasetName;
        internal readonly List<Field> FieldList = new List<Field>();
        internal readonly List<Row> RowList = new List<Row>();
        /// <summary>The files' time and size when this object last read or wrote them.</summary>
        internal string Stamp;
        private int m_generation;

        internal Table(string folder, string name)
        {
            Folder = Geodatabase.Store.Norm(folder);
            DatasetName = Geodatabase.Store.StripExt(name);
            FieldList.Add(new Field(OidName, esriFieldType.esriFieldTypeOID, 4));
        }

        protected virtual string OidName { get { return "OID"; } }
        internal bool IsMemory { get { return Folder == null || Geodatabase.Store.IsMemory(Folder); } }
        internal string Key { get { return Folder == null ? null : Geodatabase.Store.Key(Folder, DatasetName); } }

        /// <summary>Records the dataset's generation once it is read or made.</summary>
        internal void Loaded() { if (Key != null) m_generation = Geodatabase.Store.Generation(Key); }

        /// <summary>False once the dataset was deleted or made anew.</summary>
        internal bool Exists
        {
            get
            {
                if (Folder == null) return true;
                if (Geodatabase.Store.Generation(Key) != m_generation) return false;
                if (IsMemory) return Geodatabase.Store.Memory.ContainsKey(DatasetName);
                return Geodatabase.Store.Find(Folder, DatasetName + (this is FeatureClass ? ".shp" : ".dbf")) != null;
            }
        }

        /// <summary>Writes the dataset to its files (or keeps it, in memory).</summary>
        internal void Save()
        {
            if (Folder == null) return;
            if (IsMemory) { Geodatabase.Store.Memory[DatasetName] = this; return; }
            Geodatabase.Store.Write(this);
            Geodatabase.Store.Opened(this);
        }

        /// <summary>Makes this a new dataset: whatever stood under its name goes.</summary>
        internal void SaveNew()
        {
            if (Key != null) Geodatabase.Store.Bump(Key);
            Loaded();
            Save();
        }

        internal object[] NewValues()
        {
            var values = new object[FieldList.Count];
            values[0] = RowList.Count == 0 ? 0 : RowList.Max(r => r.OID) + 1;
            return values;
        }

        internal Row AddRow(object[] values)
        {
            var row = new Row(this, values);
            RowList.Add(row);
            return row;
        }

        internal List<Row> Select(IQueryFilter filter)
        {
            return Geodatabase.Store.Select(this, filter == null ? null : filter.WhereClause);
        }

        public IFields Fields { get { return new Fields(FieldList); } }
        public int FindField(string name) { return Fields.FindField(name); }
        /// <summary>
        /// The recycling flag is ignored, and every NextRow gives a distinct row object. An
        /// ArcObjects recycling cursor reuses one row object for each fetch. Search and Update also
        /// build the same cursor here, while ArcObjects gives a read-only cursor for Search.
        /// </summary>
        public ICursor Search(IQueryFilter queryFilter, bool recycling) { return new Cursor(this, Select(queryFilter)); }
        public ICursor Update(IQueryFilter queryFilter, bool recycling) { return new Cursor(this, Select(queryFilter)); }

        public void DeleteSearchedRows(IQueryFilter queryFilter)
        {
            foreach (Row r in Select(queryFilter)) RowList.Remove(r);
            Save();
        }

        public void AddField(IField field)
        {
            // This check and the others in this stub throw ArgumentException or IOException,
            // whereas ArcObjects reports such failures as COMException. Code that catches only
            // COMException will not catch these.
            if (FindField(field.Name) >= 0) throw new ArgumentException("Field " + field.Name + " already exists.");
            FieldList.Add(new Field(field.Name, field.Type, field.Length));
            foreach (Row r in RowList) Array.Resize(ref r.Values, FieldList.Count);
            Save();
        }

        public void DeleteField(IField field)
        {
            int i = FindField(field.Name);
            if (i < 0) throw new ArgumentException("Field " + field.Name + " does not exist.");
            FieldList.RemoveAt(i);
            foreach (Row r in RowList)
            {
                var list = r.Values.ToList();
                list.RemoveAt(i);
                r.Values = list.ToArray();
            }
            Save();
        }

        public string Name { get { return DatasetName; } }
        public string BrowseName { get { return DatasetName; } }
        public IWorkspace Workspace { get { return new Workspace(IsMemory ? Geodatabase.Store.InMemory : Folder, WorkspaceKind.Shapefile); } }

        public IName FullName
        {
            get
            {
                var name = this is FeatureClass ? new FeatureClassName() : (DatasetName)new TableName();
                name.Name = DatasetName;
                name.WorkspaceName = new WorkspaceName { PathName = IsMemory ? Geodatabase.Store.InMemory : Folder };
                if (Folder == null) name.Dataset = this;
                var fc = this as FeatureClass;
                if (fc != null) { name.ShapeType = fc.ShapeType; name.ShapeFieldName = fc.ShapeFieldName; name.FeatureType = esriFeatureType.esriFTSimple; }
                return name;
            }
        }

        public bool CanDelete() { return Folder != null; }

        public void Delete()
        {
            if (IsMemory) { Geodatabase.Store.Memory.Remove(DatasetName); Geodatabase.Store.Bump(Key); }
            else Geodatabase.Store.DeleteFiles(Folder, DatasetName);
        }

        public bool CanCopy() { return Folder != null; }

        public IName Copy(string copyName, IWorkspace copyWorkspace)
        {
            Table copy = CopyTo(((Workspace)copyWorkspace).Folder, copyName);
            copy.SaveNew();
            return copy.FullName;
        }

        public bool CanRename() { return Folder != null; }

        public void Rename(string name)
        {
            name = Geodatabase.Store.StripExt(name);
            if (IsMemory)
            {
                Geodatabase.Store.Memory.Remove(DatasetName);
                Geodatabase.Store.Bump(Key);
                DatasetName = name;
                SaveNew();
                return;
            }
            if (Geodatabase.Store.Find(Folder, name + (this is FeatureClass ? ".shp" : ".dbf")) != null)
                throw new IOException("Cannot rename " + DatasetName + ": " + name + " already exists.");
            foreach (string part in Geodatabase.Store.Parts(Folder, DatasetName).ToList())
            {
                string file = Path.GetFileName(part);
                File.Move(part, Folder + "/" + name + file.Substring(file.IndexOf('.')));
            }
            Geodatabase.Store.Bump(Key);
            DatasetName = name;
            Geodatabase.Store.Bump(Key);
            Loaded();
            Geodatabase.Store.Opened(this);
        }

        /// <summary>An unsaved copy of this dataset under another folder and name.</summary>
        internal virtual Table CopyTo(string folder, string name)
        {
            var t = new Table(folder, name);
            CopyContent(t, RowList);
            return t;
        }

        protected void CopyContent(Table target, IEnumerable<Row> rows)
        {
            target.FieldList.Clear();
            target.FieldList.AddRange(FieldList.Select(f => f.Copy(f.Type == esriFieldType.esriFieldTypeOID ? target.OidName : f.Name)));
            int oid = 0;
            foreach (Row r in rows)
            {
                var values = (object[])r.Values.Clone();
                values[0] = oid++;
                target.RowList.Add(new Row(target, values));
            }
        }
    }

    internal class FeatureClass : Table, IFeatureClass, IGeoDataset
    {
        internal esriGeometryType ShapeTypeValue;
        internal string Prj;

        internal FeatureClass(string folder, string name, esriGeometryType shapeType) : base(folder, name)
        {
            ShapeTypeValue = shapeType;
            FieldList.Add(new Field("Shape", esriFieldType.esriFieldTypeGeometry, 0));
        }

        protected override string OidName { get { return "FID"; } }
        internal int ShapeIndex { get { return FieldList.FindIndex(f => f.Type == esriFieldType.esriFieldTypeGeometry); } }

        public esriGeometryType ShapeType { get { return ShapeTypeValue; } }
        public string ShapeFieldName { get { return FieldList[ShapeIndex].Name; } }
        public esriFeatureType FeatureType { get { return esriFeatureType.esriFTSimple; } }
        public string AliasName { get { return DatasetName; } }
        public ISpatialReference SpatialReference { get { return Geometry.SpatialReference.FromWkt(Prj); } }

        public IEnvelope Extent
        {
            get
            {
                var e = new Nts.Envelope();
                foreach (Row r in RowList) if (r.Geometry != null) e.ExpandToInclude(r.Geometry.EnvelopeInternal);
                return Geo.EnvelopeOf(e);
            }
        }

        IFeatureCursor IFeatureClass.Search(IQueryFilter filter, bool recycling) { return new Cursor(this, Select(filter)); }
        IFeatureCursor IFeatureClass.Update(IQueryFilter filter, bool recycling) { return new Cursor(this, Select(filter)); }
        public int FeatureCount(IQueryFilter filter) { return Select(filter).Count; }

        /// <summary>A new feature; it joins the class when it is stored.</summary>
        public IFeature CreateFeature() { return new Row(this, NewValues()); }

        internal Row AddFeature(Nts.Geometry geometry)
        {
            var values = NewValues();
            values[ShapeIndex] = geometry;
            return AddRow(values);
        }

        /// <summary>A new empty class with this one's fields and shape type.</summary>
        internal FeatureClass Empty(string folder, string name)
        {
            var fc = new FeatureClass(folder, name, ShapeTypeValue) { Prj = Prj };
            CopyContent(fc, Enumerable.Empty<Row>());
            return fc;
        }

        internal override Table CopyTo(string folder, string name)
        {
            var fc = Empty(folder, name);
            CopyContent(fc, RowList);
            return fc;
        }
    }

    public interface IWorkspace
    {
        string PathName { get; }
    }

    public interface IFeatureWorkspace
    {
        IFeatureClass OpenFeatureClass(string name);
        ITable OpenTable(string name);
    }

    public interface IWorkspace2
    {
        bool get_NameExists(esriDatasetType type, string name);
    }

    public interface IWorkspaceFactory
    {
        IWorkspace Open(IPropertySet connectionProperties, int hWnd);
        IWorkspace OpenFromFile(string fileName, int hWnd);
        bool IsWorkspace(string fileName);
        IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd);
    }

    internal enum WorkspaceKind { Shapefile, Raster }

    /// <summary>A folder of shapefiles, tables and rasters, or the in_memory workspace.</summary>
    internal partial class Workspace : IWorkspace, IFeatureWorkspace, IWorkspace2
    {
        private readonly string m_path;
        internal readonly WorkspaceKind Kind;

        internal Workspace(string path, WorkspaceKind kind)
        {
            m_path = path;
            Kind = kind;
        }

        internal string Folder { get { return Geodatabase.Store.Norm(m_path); } }

        /// <summary>The folder as it was given; a raster workspace's ends with a backslash.</summary>
        public string PathName
        {
            get
            {
                if (Kind == WorkspaceKind.Raster && !m_path.EndsWith("\\") && !m_path.EndsWith("/")) return m_path + "\\";
                return m_path;
            }
        }

        public IFeatureClass OpenFeatureClass(string name)
        {
            var fc = Geodatabase.Store.Load(Folder, name) as FeatureClass;
            if (fc == null) throw new ArgumentException(name + " is not a feature class.");
            return fc;
        }

        public ITable OpenTable(string name) { return Geodatabase.Store.Load(Folder, name); }

        public bool get_NameExists(esriDatasetType type, string name)
        {
            switch (type)
            {
                case esriDatasetType.esriDTFeatureClass: return Geodatabase.Store.ShapefileExists(Folder, name);
                case esriDatasetType.esriDTTable: return Geodatabase.Store.TableExists(Folder, name);
                default: return RasterExists(name);
            }
        }

        internal static Workspace Open(string path, WorkspaceKind kind)
        {
            if (path == null) throw new ArgumentNullException("path");
            if (!Geodatabase.Store.IsMemory(path) && !Directory.Exists(Geodatabase.Store.Norm(path)))
                throw new DirectoryNotFoundException("Workspace " + path + " does not exist.");
            return new Workspace(path, kind);
        }
    }

    public interface IExportOperation
    {
        void ExportFeatureClass(IDatasetName inputDatasetName, IQueryFilter queryFilter, ISelectionSet selectionSet, IGeometryDef outputGeometryDef, IFeatureClassName outputFeatureClassName, int hWnd);
        void ExportTable(IDatasetName inputDatasetName, IQueryFilter queryFilter, ISelectionSet selectionSet, IDatasetName outputDatasetName, int hWnd);
    }

    /// <summary>A relationship the memory factory makes between two tables, for a join.</summary>
    public interface IRelationshipClass { }

    internal class RelationshipClass : IRelationshipClass
    {
        internal Table Origin, Destination;
        internal string OriginKey, DestinationKey;
    }

    public interface IMemoryRelationshipClassFactory
    {
        IRelationshipClass Open(string name, IObjectClass originClass, string originPrimaryKey, IObjectClass destinationClass, string destinationForeignKey, string forwardLabel, string backwardLabel, esriRelCardinality cardinality);
    }

    public class MemoryRelationshipClassFactory : IMemoryRelationshipClassFactory
    {
        /// <summary>
        /// Only the two classes and their key fields are kept; the name, both labels and the
        /// cardinality are dropped. Both classes must be this stub's own tables, or the casts throw
        /// InvalidCastException.
        /// </summary>
        public IRelationshipClass Open(string name, IObjectClass originClass, string originPrimaryKey, IObjectClass destinationClass, string destinationForeignKey, string forwardLabel, string backwardLabel, esriRelCardinality cardinality)
        {
            return new RelationshipClass { Origin = (Table)originClass, OriginKey = originPrimaryKey, Destination = (Table)destinationClass, DestinationKey = destinationForeignKey };
        }
    }

    public class MemoryRelationshipClassFactoryClass : MemoryRelationshipClassFactory { }

    internal static class Joins
    {
        /// <summary>
        /// The destination's features, each with the origin row its key matches, as one feature
        /// class whose fields are named "table.field". An inner join leaves out unmatched features.
        /// </summary>
        internal static FeatureClass Join(RelationshipClass rel, bool inner)
        {
            var dest = (FeatureClass)rel.Destination;
            var joined = new FeatureClass(null, dest.DatasetName, dest.ShapeTypeValue) { Prj = dest.Prj };
            joined.FieldList.Clear();
            joined.FieldList.AddRange(dest.FieldList.Select(f => f.Copy(dest.DatasetName + "." + f.Name)));
            joined.FieldList.AddRange(rel.Origin.FieldList.Select(f => f.Copy(rel.Origin.DatasetName + "." + f.Name)));
            int originKey = rel.Origin.FindField(rel.OriginKey), destKey = dest.FindField(rel.DestinationKey);
            var lookup = new Dictionary<string, Row>();
            foreach (Row r in rel.Origin.RowList)
            {
                string k = KeyOf(r.Values[originKey]);
                if (k != null && !lookup.ContainsKey(k)) lookup[k] = r;
            }
            foreach (Row r in dest.RowList)
            {
                Row match = null;
                string k = KeyOf(r.Values[destKey]);
                if (k != null) lookup.TryGetValue(k, out match);
                if (match == null && inner) continue;
                joined.AddRow(r.Values.Concat(match == null ? new object[rel.Origin.FieldList.Count] : match.Values).ToArray());
            }
            return joined;
        }

        private static string KeyOf(object v)
        {
            if (v == null) return null;
            if (v is string) return ((string)v).Trim();
            return Convert.ToDouble(v, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
        }
    }
}

namespace ESRI.ArcGIS.GeoDatabaseUI
{
    using ESRI.ArcGIS.Geodatabase;

    /// <summary>Writes a table or feature class, or the selected part of it, to a new dataset.</summary>
    public class ExportOperation : IExportOperation
    {
        /// <summary>
        /// outputGeometryDef and hWnd are ignored, so the output always keeps the input's shape
        /// type and projection through Empty. ArcObjects builds the output from the given geometry
        /// definition.
        /// </summary>
        public void ExportFeatureClass(IDatasetName inputDatasetName, IQueryFilter queryFilter, ISelectionSet selectionSet, IGeometryDef outputGeometryDef, IFeatureClassName outputFeatureClassName, int hWnd)
        {
            Export(inputDatasetName, queryFilter, selectionSet, (IDatasetName)outputFeatureClassName);
        }

        public void ExportTable(IDatasetName inputDatasetName, IQueryFilter queryFilter, ISelectionSet selectionSet, IDatasetName outputDatasetName, int hWnd)
        {
            Export(inputDatasetName, queryFilter, selectionSet, outputDatasetName);
        }

        private static void Export(IDatasetName input, IQueryFilter filter, ISelectionSet selection, IDatasetName output)
        {
            Table source = ((DatasetName)input).Open();
            string folder = output.WorkspaceName.PathName;
            if (Store.ShapefileExists(folder, output.Name) || Store.TableExists(folder, output.Name))
                throw new IOException("Output " + output.Name + " already exists.");
            IEnumerable<Row> rows = source.Select(filter);
            var set = selection as SelectionSet;
            if (set != null) rows = rows.Where(r => set.Oids.Contains(r.OID));
            Table target = source is FeatureClass ? ((FeatureClass)source).Empty(folder, output.Name) : new Table(folder, output.Name);
            var kept = new List<int>();
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var fields = new List<Field>();
            for (int i = 0; i < source.FieldList.Count; i++)
            {
                Field f = source.FieldList[i];
                string name = f.Name.Substring(f.Name.LastIndexOf('.') + 1);
                if (i > 0 && f.Type == esriFieldType.esriFieldTypeOID) continue;
                if (f.Type != esriFieldType.esriFieldTypeOID && f.Type != esriFieldType.esriFieldTypeGeometry)
                    name = Names.Unique(name, names);
                fields.Add(f.Copy(i == 0 ? target.FieldList[0].Name : name));
                kept.Add(i);
            }
            target.FieldList.Clear();
            target.FieldList.AddRange(fields);
            int oid = 0;
            foreach (Row r in rows)
            {
                var values = kept.Select(i => r.Values[i]).ToArray();
                values[0] = oid++;
                target.AddRow(values);
            }
            target.SaveNew();
        }
    }

    public class ExportOperationClass : ExportOperation { }

    internal static class Names
    {
        /// <summary>A dBASE field name (ten characters at most) not yet taken; later ones get _1, _2.</summary>
        internal static string Unique(string name, HashSet<string> taken)
        {
            string candidate = name.Length > 10 ? name.Substring(0, 10) : name;
            for (int n = 1; taken.Contains(candidate); n++)
            {
                string suffix = "_" + n;
                candidate = (name.Length + suffix.Length > 10 ? name.Substring(0, 10 - suffix.Length) : name) + suffix;
            }
            taken.Add(candidate);
            return candidate;
        }
    }
}

namespace ESRI.ArcGIS.DataSourcesFile
{
    using ESRI.ArcGIS.Geodatabase;

    public class ShapefileWorkspaceFactory : IWorkspaceFactory
    {
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) { return OpenFromFile(Convert.ToString(connectionProperties.GetProperty("DATABASE")), hWnd); }
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return Workspace.Open(fileName, WorkspaceKind.Shapefile); }
        public bool IsWorkspace(string fileName) { return !string.IsNullOrEmpty(fileName) && Directory.Exists(Store.Norm(fileName)); }
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            Directory.CreateDirectory(Store.Norm(parentDirectory + "/" + name));
            return new WorkspaceName { PathName = parentDirectory + "/" + name };
        }
    }

    public class ShapefileWorkspaceFactoryClass : ShapefileWorkspaceFactory { }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    using ESRI.ArcGIS.Geodatabase;

    public class RasterWorkspaceFactory : IWorkspaceFactory
    {
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) { return OpenFromFile(Convert.ToString(connectionProperties.GetProperty("DATABASE")), hWnd); }
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return Workspace.Open(fileName, WorkspaceKind.Raster); }
        public bool IsWorkspace(string fileName) { return !string.IsNullOrEmpty(fileName) && Directory.Exists(Store.Norm(fileName)); }
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            Directory.CreateDirectory(Store.Norm(parentDirectory + "/" + name));
            return new WorkspaceName { PathName = parentDirectory + "/" + name };
        }
    }

    public class RasterWorkspaceFactoryClass : RasterWorkspaceFactory { }
}

namespace ESRI.ArcGIS.DataSourcesGDB
{
    using ESRI.ArcGIS.Geodatabase;

    /// <summary>The in_memory workspace: datasets that live until the session ends.</summary>
    public class InMemoryWorkspaceFactory : IWorkspaceFactory
    {
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd) { return OpenFromFile(Store.InMemory, hWnd); }
        /// <summary>
        /// fileName is ignored, and each call gives a workspace on the one shared in_memory path.
        /// </summary>
        public IWorkspace OpenFromFile(string fileName, int hWnd) { return new Workspace(Store.InMemory, WorkspaceKind.Shapefile); }
        public bool IsWorkspace(string fileName) { return Store.IsMemory(fileName); }
        /// <summary>
        /// parentDirectory and name are ignored, and the same in_memory workspace name comes back
        /// each time. ArcObjects makes a separate in-memory workspace under the given name on each
        /// Create.
        /// </summary>
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            return new WorkspaceName { PathName = Store.InMemory };
        }
    }

    public class InMemoryWorkspaceFactoryClass : InMemoryWorkspaceFactory { }
}
