// Stand-in for ArcObjects' rasters (Geodatabase, DataSourcesRaster and Carto parts): a raster
// dataset is a folder holding one ESRI ASCII grid.
using System;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IRaster { }

    public interface IRasterStorageDef { }

    public interface IRasterDataset
    {
        IRaster CreateDefaultRaster();
    }

    public interface IRasterBandCollection
    {
        IDataset SaveAs(string name, IWorkspace workspace, string format);
    }

    public interface ISaveAs2
    {
        IDataset SaveAsRasterDataset(string name, IWorkspace workspace, string format, IRasterStorageDef storageDef);
    }

    internal partial class Workspace : IRasterWorkspace2
    {
        public IRasterDataset OpenRasterDataset(string name) { throw new NotImplementedException(); }
        public bool IsWorkspace(string fileName) { throw new NotImplementedException(); }
        internal bool RasterExists(string name) { throw new NotImplementedException(); }
    }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    using ESRI.ArcGIS.Geodatabase;

    public interface IRasterProps
    {
        IPnt MeanCellSize();
        IEnvelope Extent { get; }
        ISpatialReference SpatialReference { get; }
    }

    public interface IRasterWorkspace
    {
        IRasterDataset OpenRasterDataset(string name);
        bool IsWorkspace(string fileName);
    }

    public interface IRasterWorkspace2 : IRasterWorkspace { }
}

namespace ESRI.ArcGIS.Carto
{
    using ESRI.ArcGIS.Geodatabase;

    public interface IRasterLayer : ILayer
    {
        IRaster Raster { get; }
        void CreateFromDataset(IRasterDataset rasterDataset);
    }

    public class RasterLayer : IRasterLayer, IDataLayer
    {
        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Valid { get { throw new NotImplementedException(); } }
        public IEnvelope AreaOfInterest { get { throw new NotImplementedException(); } }
        public IRaster Raster { get { throw new NotImplementedException(); } }
        public IName DataSourceName { get { throw new NotImplementedException(); } }
        public void CreateFromDataset(IRasterDataset rasterDataset) { throw new NotImplementedException(); }
    }

    public class RasterLayerClass : RasterLayer { }
}
