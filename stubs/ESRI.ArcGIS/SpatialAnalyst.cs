// Stand-in for Spatial Analyst (ESRI.ArcGIS.SpatialAnalyst, GeoAnalyst): map algebra, surface,
// hydrology and conversion operations on the grids of Raster.cs.
using System;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.GeoAnalyst
{
    public enum esriRasterEnvSettingEnum { esriRasterEnvMinOf = 1, esriRasterEnvMaxOf = 2, esriRasterEnvValue = 3 }

    public enum esriGeoAnalysisSlopeEnum { esriGeoAnalysisSlopeDegrees = 1, esriGeoAnalysisSlopePercentrise = 2 }

    public interface IRasterAnalysisEnvironment
    {
        IWorkspace OutWorkspace { get; set; }
        ISpatialReference OutSpatialReference { get; set; }
        IGeoDataset Mask { get; set; }
        void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData);
        void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider);
    }

    public interface IRasterAnalysisGlobalEnvironment
    {
        bool AvoidDataConversion { get; set; }
    }

    public interface ISurfaceOp
    {
        IGeoDataset Slope(IGeoDataset geoDataset, esriGeoAnalysisSlopeEnum slopeType, ref object zFactor);
    }

    public interface IConversionOp
    {
        IGeoDataset RasterDataToPolygonFeatureData(IGeoDataset geoDataset, IWorkspace outWorkspace, string outName, bool simplify);
    }

    public class RasterSurfaceOp : ISurfaceOp, IRasterAnalysisGlobalEnvironment
    {
        public bool AvoidDataConversion { get; set; }
        public IGeoDataset Slope(IGeoDataset geoDataset, esriGeoAnalysisSlopeEnum slopeType, ref object zFactor) { throw new NotImplementedException(); }
    }

    public class RasterSurfaceOpClass : RasterSurfaceOp { }

    public class RasterConversionOp : IConversionOp
    {
        public IGeoDataset RasterDataToPolygonFeatureData(IGeoDataset geoDataset, IWorkspace outWorkspace, string outName, bool simplify) { throw new NotImplementedException(); }
    }
}

namespace ESRI.ArcGIS.SpatialAnalyst
{
    using ESRI.ArcGIS.GeoAnalyst;

    public interface IMapAlgebraOp
    {
        void BindRaster(IGeoDataset raster, string name);
        void UnbindRaster(string name);
        IGeoDataset Execute(string expression);
    }

    public interface IHydrologyOp
    {
        IGeoDataset Fill(IGeoDataset surfaceRaster, ref object zLimit);
        IGeoDataset FlowDirection(IGeoDataset surfaceRaster, bool createDrop, bool forceFlowAtEdge);
        IGeoDataset FlowAccumulation(IGeoDataset directionRaster, ref object weightRaster);
    }

    public class RasterMapAlgebraOp : IMapAlgebraOp, IRasterAnalysisEnvironment
    {
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        public IGeoDataset Mask { get; set; }
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { throw new NotImplementedException(); }
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { throw new NotImplementedException(); }
        public void BindRaster(IGeoDataset raster, string name) { throw new NotImplementedException(); }
        public void UnbindRaster(string name) { throw new NotImplementedException(); }
        public IGeoDataset Execute(string expression) { throw new NotImplementedException(); }
    }

    public class RasterHydrologyOp : IHydrologyOp, IRasterAnalysisEnvironment
    {
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        public IGeoDataset Mask { get; set; }
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { throw new NotImplementedException(); }
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { throw new NotImplementedException(); }
        public IGeoDataset Fill(IGeoDataset surfaceRaster, ref object zLimit) { throw new NotImplementedException(); }
        public IGeoDataset FlowDirection(IGeoDataset surfaceRaster, bool createDrop, bool forceFlowAtEdge) { throw new NotImplementedException(); }
        public IGeoDataset FlowAccumulation(IGeoDataset directionRaster, ref object weightRaster) { throw new NotImplementedException(); }
    }
}
