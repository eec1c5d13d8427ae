// Stand-in for ESRI.ArcGIS.Carto and ESRI.ArcGIS.Display: the map and its layers and tables,
// selections and joins on feature layers, renderers and symbols (which only store what is set).
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    /// <summary>
    /// Imitates the ArcObjects map and feature layer. The map keeps its layers, newest first, and
    /// its standalone tables in lists. A feature layer reads its rows through its feature class, or
    /// through a joined class once DisplayRelationshipClass has set a join. SelectFeatures records
    /// the object IDs of matching rows that the layer's definition query also admits.
    /// </summary>
    public enum esriJoinType { esriLeftOuterJoin = 0, esriLeftInnerJoin = 1 }

    public interface ILayer
    {
        string Name { get; set; }
        bool Visible { get; set; }
        bool Valid { get; }
        IEnvelope AreaOfInterest { get; }
    }

    public interface IFeatureLayer : ILayer
    {
        IFeatureClass FeatureClass { get; set; }
    }

    public interface IFeatureRenderer { }

    public interface IGeoFeatureLayer : IFeatureLayer
    {
        IFeatureRenderer Renderer { get; set; }
        IFeatureClass DisplayFeatureClass { get; }
    }

    public interface IFeatureSelection
    {
        ISelectionSet SelectionSet { get; }
        void SelectFeatures(IQueryFilter filter, esriSelectionResultEnum method, bool justOne);
    }

    public interface IDataLayer
    {
        IName DataSourceName { get; }
    }

    public interface IDisplayTable
    {
        ITable DisplayTable { get; }
    }

    public interface IDisplayRelationshipClass
    {
        void DisplayRelationshipClass(IRelationshipClass relClass, esriJoinType joinType);
    }

    public interface IFeatureLayerDefinition
    {
        string DefinitionExpression { get; set; }
        IFeatureLayer CreateSelectionLayer(string layerName, bool useCurrentSelection, string joinTableNames, string expression);
    }

    public class FeatureLayer : IGeoFeatureLayer, IFeatureSelection, IDataLayer, IDisplayTable, IDisplayRelationshipClass, IFeatureLayerDefinition, ITable, IDataset
    {
        private IFeatureClass m_featureClass;
        private SelectionSet m_selection = new SelectionSet();
        private RelationshipClass m_join;
        private bool m_innerJoin;

        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Valid { get { return m_featureClass != null && ((Table)m_featureClass).Exists; } }
        public IEnvelope AreaOfInterest { get { return ((IGeoDataset)m_featureClass).Extent; } }
        public IFeatureRenderer Renderer { get; set; }
        public string DefinitionExpression { get; set; } = "";

        public IFeatureClass FeatureClass
        {
            get { return m_featureClass; }
            set
            {
                m_featureClass = value;
                m_selection = new SelectionSet();
                if (string.IsNullOrEmpty(Name) && value != null) Name = value.AliasName;
            }
        }

        private Table Data { get { return (Table)DisplayFeatureClass; } }

        public IFeatureClass DisplayFeatureClass
        {
            get { return m_join == null ? m_featureClass : Joins.Join(m_join, m_innerJoin); }
        }

        public ISelectionSet SelectionSet { get { return m_selection; } }

        public void SelectFeatures(IQueryFilter filter, esriSelectionResultEnum method, bool justOne)
        {
            if (method == esriSelectionResultEnum.esriSelectionResultNew) m_selection.Oids.Clear();
            var inLayer = Features();
            foreach (Row r in ((Table)m_featureClass).Select(filter).Where(inLayer.Contains))
            {
                m_selection.Oids.Add(r.OID);
                if (justOne) break;
            }
        }

        internal void ClearSelection() { m_selection.Oids.Clear(); }

        /// <summary>The features of the class that the layer's definition query admits.</summary>
        internal HashSet<Row> Features()
        {
            return new HashSet<Row>(((Table)m_featureClass).Select(new QueryFilter { WhereClause = DefinitionExpression }));
        }

        public IName DataSourceName { get { return ((IDataset)m_featureClass).FullName; } }
        public ITable DisplayTable { get { return Data; } }

        public void DisplayRelationshipClass(IRelationshipClass relClass, esriJoinType joinType)
        {
            m_join = (RelationshipClass)relClass;
            m_innerJoin = joinType == esriJoinType.esriLeftInnerJoin;
        }

        /// <summary>
        /// All three arguments after the name are ignored: the new layer shows the whole feature
        /// class, with no selection and no definition query. ArcObjects instead builds it from the
        /// layer's current selection and the given expression.
        /// </summary>
        public IFeatureLayer CreateSelectionLayer(string layerName, bool useCurrentSelection, string joinTableNames, string expression)
        {
            return new FeatureLayer { FeatureClass = m_featureClass, Name = layerName, Visible = true };
        }

        public IFields Fields { get { return Data.Fields; } }
        public ICursor Search(IQueryFilter queryFilter, bool recycling) { return Data.Search(queryFilter, recycling); }
        public ICursor Update(IQueryFilter queryFilter, bool recycling) { return Data.Update(queryFilter, recycling); }
        public void DeleteSearchedRows(IQueryFilter queryFilter) { Data.DeleteSearchedRows(queryFilter); }
        public void AddField(IField field) { Data.AddField(field); }
        public void DeleteField(IField field) { Data.DeleteField(field); }
        public int FindField(string name) { return Data.FindField(name); }

        string IDataset.Name { get { return ((IDataset)m_featureClass).Name; } }
        public string BrowseName { get { return ((IDataset)m_featureClass).BrowseName; } }
        public IWorkspace Workspace { get { return ((IDataset)m_featureClass).Workspace; } }
        public IName FullName { get { return ((IDataset)m_featureClass).FullName; } }
        public bool CanDelete() { return ((IDataset)m_featureClass).CanDelete(); }
        public void Delete() { ((IDataset)m_featureClass).Delete(); }
        public bool CanCopy() { return ((IDataset)m_featureClass).CanCopy(); }
        public IName Copy(string copyName, IWorkspace copyWorkspace) { return ((IDataset)m_featureClass).Copy(copyName, copyWorkspace); }
        public bool CanRename() { return ((IDataset)m_featureClass).CanRename(); }
        public void Rename(string name) { ((IDataset)m_featureClass).Rename(name); }
    }

    public class FeatureLayerClass : FeatureLayer { }

    public interface IStandaloneTable
    {
        string Name { get; set; }
        ITable Table { get; set; }
    }

    public class StandaloneTable : IStandaloneTable, IDisplayTable
    {
        private ITable m_table;
        public string Name { get; set; }
        public ITable Table
        {
            get { return m_table; }
            set
            {
                m_table = value;
                if (string.IsNullOrEmpty(Name) && value != null) Name = ((IDataset)value).Name;
            }
        }
        public ITable DisplayTable { get { return m_table; } }
    }

    public interface IStandaloneTableCollection
    {
        int StandaloneTableCount { get; }
        IStandaloneTable get_StandaloneTable(int index);
        void AddStandaloneTable(IStandaloneTable table);
    }

    public interface IMap
    {
        int LayerCount { get; }
        ILayer get_Layer(int index);
        void AddLayer(ILayer layer);
        void DeleteLayer(ILayer layer);
        void ClearSelection();
        esriUnits MapUnits { get; set; }
    }

    public interface IActiveView
    {
        IEnvelope Extent { get; set; }
        IEnvelope FullExtent { get; }
        void Refresh();
        void ContentsChanged();
    }

    /// <summary>The map: its layers (the newest on top, as ArcMap adds them) and standalone tables.</summary>
    public class Map : IMap, IActiveView, IStandaloneTableCollection
    {
        private readonly List<ILayer> m_layers = new List<ILayer>();
        private readonly List<IStandaloneTable> m_tables = new List<IStandaloneTable>();
        private IEnvelope m_extent;

        public int LayerCount { get { return m_layers.Count; } }
        public ILayer get_Layer(int index) { return m_layers[index]; }
        public void AddLayer(ILayer layer) { m_layers.Insert(0, layer); }
        public void DeleteLayer(ILayer layer) { if (layer != null) m_layers.Remove(layer); }
        public esriUnits MapUnits { get; set; }

        public void ClearSelection()
        {
            foreach (var layer in m_layers.OfType<FeatureLayer>()) layer.ClearSelection();
        }

        public int StandaloneTableCount { get { return m_tables.Count; } }
        public IStandaloneTable get_StandaloneTable(int index) { return m_tables[index]; }
        public void AddStandaloneTable(IStandaloneTable table) { m_tables.Add(table); }

        public IEnvelope Extent
        {
            get { return m_extent ?? FullExtent; }
            set { m_extent = value; }
        }

        /// <summary>The extent of every valid layer together.</summary>
        public IEnvelope FullExtent
        {
            get
            {
                var e = new NetTopologySuite.Geometries.Envelope();
                foreach (ILayer layer in m_layers)
                {
                    if (!layer.Valid) continue;
                    IEnvelope a = layer.AreaOfInterest;
                    if (a != null && a.XMax >= a.XMin && a.YMax >= a.YMin && !(a.XMin == 0 && a.XMax == 0 && a.YMin == 0 && a.YMax == 0))
                        e.ExpandToInclude(new NetTopologySuite.Geometries.Envelope(a.XMin, a.XMax, a.YMin, a.YMax));
                }
                return Geo.EnvelopeOf(e);
            }
        }

        /// <summary>
        /// Both bodies are empty here: nothing is redrawn and MxDocument's ContentsChanged event is
        /// not raised. In ArcMap these redraw the view and update the table of contents.
        /// </summary>
        public void Refresh() { }
        public void ContentsChanged() { }
    }

    public interface IMapFrame
    {
        IMap Map { get; set; }
    }

    public class MapFrame : IMapFrame
    {
        public IMap Map { get; set; }
    }

    public interface ISimpleRenderer
    {
        ISymbol Symbol { get; set; }
    }

    public class SimpleRenderer : IFeatureRenderer, ISimpleRenderer
    {
        public ISymbol Symbol { get; set; }
    }

    public interface IUniqueValueRenderer
    {
        int FieldCount { get; set; }
        void set_Field(int index, string field);
        string FieldDelimiter { get; set; }
        void AddValue(string value, string heading, ISymbol symbol);
        int ValueCount { get; }
        string get_Value(int index);
    }

    public class UniqueValueRenderer : IFeatureRenderer, IUniqueValueRenderer
    {
        private readonly List<string> m_fields = new List<string>();
        private readonly List<string> m_values = new List<string>();
        public int FieldCount
        {
            get { return m_fields.Count; }
            set { while (m_fields.Count < value) m_fields.Add(null); }
        }
        public void set_Field(int index, string field) { m_fields[index] = field; }
        public string FieldDelimiter { get; set; }
        /// <summary>
        /// Heading and symbol are dropped in this stub, unlike ArcObjects, which keeps them with
        /// the value; only the value can be read back.
        /// </summary>
        public void AddValue(string value, string heading, ISymbol symbol) { m_values.Add(value); }
        public int ValueCount { get { return m_values.Count; } }
        public string get_Value(int index) { return m_values[index]; }
    }

    public class UniqueValueRendererClass : UniqueValueRenderer { }
}

namespace ESRI.ArcGIS.Display
{
    public enum esriSimpleMarkerStyle { esriSMSCircle = 0, esriSMSX = 3 }
    public enum esriSimpleLineStyle { esriSLSSolid = 0, esriSLSDashDotDot = 4 }
    public enum esriSimpleFillStyle { esriSFSSolid = 0 }

    public interface IColor { }

    public interface IRgbColor : IColor
    {
        int RGB { get; set; }
    }

    public class RgbColor : IRgbColor
    {
        public int RGB { get; set; }
    }

    public interface ISymbol { }

    public interface ILineSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Width { get; set; }
    }

    public interface ISimpleLineSymbol : ILineSymbol
    {
        esriSimpleLineStyle Style { get; set; }
    }

    public class SimpleLineSymbol : ISimpleLineSymbol
    {
        public IColor Color { get; set; }
        public double Width { get; set; }
        public esriSimpleLineStyle Style { get; set; }
    }

    public interface ISimpleMarkerSymbol : ISymbol
    {
        IColor Color { get; set; }
        double Size { get; set; }
        esriSimpleMarkerStyle Style { get; set; }
    }

    public class SimpleMarkerSymbol : ISimpleMarkerSymbol
    {
        public IColor Color { get; set; }
        public double Size { get; set; }
        public esriSimpleMarkerStyle Style { get; set; }
    }

    public interface ISimpleFillSymbol : ISymbol
    {
        IColor Color { get; set; }
        ILineSymbol Outline { get; set; }
        esriSimpleFillStyle Style { get; set; }
    }

    public class SimpleFillSymbol : ISimpleFillSymbol
    {
        public IColor Color { get; set; }
        public ILineSymbol Outline { get; set; }
        public esriSimpleFillStyle Style { get; set; }
    }
}
