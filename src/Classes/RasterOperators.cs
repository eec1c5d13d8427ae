/*
 * Builds the map algebra and hydrology operators that later raster steps use, with both writing
 * into the settings' raster folder. When the settings' DEM layer is found in the map, both
 * operators get the DEM's extent, cell size, spatial reference and mask, so their results line up
 * with the DEM, and the mean cell size is kept for callers. Without that layer the operators keep
 * only their output workspace and CellSize becomes 1. Errors inside the setup are shown and logged
 * rather than thrown, so a caller can get an object whose operators are partly set up or null.
 */
using System;
using System.Reflection;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.SpatialAnalyst;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.Carto;
using System.Runtime.InteropServices;
using BMPSitingTool.Utilities;

namespace BMPSitingTool.Classes
{
    class RasterOperators
    {
        public IHydrologyOp HydrologyOp
        {
            get
            {
                return hydrologyOp;
            }
            set
            {
                hydrologyOp = value;
            }
        }

        public IMapAlgebraOp MapAlgebraOp
        {
            get
            {
                return mapAlgebraOp;
            }
            set
            {
                mapAlgebraOp = value;
            }
        }

        public double CellSize
        {
            get
            {
                return cellSize;
            }
            set
            {
                cellSize = value;
            }
        }

        private IHydrologyOp hydrologyOp;
        private IMapAlgebraOp mapAlgebraOp;
        private double cellSize;

        /// <summary>
        /// Leaves both operators null and CellSize at 0; a caller must fill them through the
        /// properties.
        /// </summary>
        public RasterOperators()
        {
        }

        public RasterOperators(SitingToolSettings settings, IMap pMap)
        {

            IRasterAnalysisEnvironment pEnv = null;
            IRasterAnalysisEnvironment pHydroEnv = null;
            IRasterLayer pLayer = null;

            IWorkspaceFactory pOutRasterWorkspaceFactory = new RasterWorkspaceFactory();

            // This open sits outside the try below, so an exception from it reaches the caller
            // instead of the message box.
            IRasterWorkspace2 pRasWorkspace = (IRasterWorkspace2)pOutRasterWorkspaceFactory.OpenFromFile(settings.Rasterfolder, 0);
            try
            {
                //Create a new MapAlgebraOp instance
                mapAlgebraOp = (IMapAlgebraOp)new RasterMapAlgebraOp();
                pEnv = (IRasterAnalysisEnvironment)mapAlgebraOp;
                pEnv.OutWorkspace = (IWorkspace)pRasWorkspace;

                hydrologyOp = (IHydrologyOp)new RasterHydrologyOp();
                pHydroEnv = (IRasterAnalysisEnvironment)hydrologyOp;
                pHydroEnv.OutWorkspace = (IWorkspace)pRasWorkspace;

                pLayer = (IRasterLayer)SitingToolUtilities.GetInputFeatureLayer(settings.DEMdata, pMap);

                if (pLayer != null)
                {
                    IRaster pRaster;
                    IRasterProps pRasterProps;

                    pRaster = pLayer.Raster;
                    pRasterProps = (IRasterProps)pRaster;
                    //Overlay environment setting parameters
                    cellSize = (pRasterProps.MeanCellSize().X + pRasterProps.MeanCellSize().Y) / 2;
                    object value = pRasterProps.Extent;
                    object missing = Type.Missing;
                    // Type.Missing leaves the optional second argument unset, so only the extent
                    // value is applied.
                    pEnv.SetExtent(esriRasterEnvSettingEnum.esriRasterEnvValue, ref value, ref missing);
                    object cellSizeProvider = pRasterProps.MeanCellSize().X;
                    pEnv.SetCellSize(esriRasterEnvSettingEnum.esriRasterEnvValue, ref cellSizeProvider);
                    pEnv.OutSpatialReference = pRasterProps.SpatialReference;
                    // With the DEM as mask, output cells are limited to where the DEM has data.
                    pEnv.Mask = (IGeoDataset)pRaster;
                    //Synchronize hydrologic analysis environment parameters with the DEM raster
                    object value1 = pRasterProps.Extent;
                    object missing1 = Type.Missing;
                    pHydroEnv.SetExtent(esriRasterEnvSettingEnum.esriRasterEnvValue, ref value1, ref missing1);
                    object cellSizeProvider1 = pRasterProps.MeanCellSize().X;
                    pHydroEnv.SetCellSize(esriRasterEnvSettingEnum.esriRasterEnvValue, ref cellSizeProvider1);
                    pHydroEnv.OutSpatialReference = pRasterProps.SpatialReference;
                    pHydroEnv.Mask = (IGeoDataset)pRaster;
                }
                else
                {
                    // No DEM layer in the map: the operators keep their default extent and cell
                    // size, and CellSize is set to 1 rather than left at 0.
                    cellSize = 1;
                }
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error at RasterOperators: " + ex.Message, Resource.BMPSitingTitle,
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at RasterOperators: " + ex.Message);
            }

            // Release the raster workspace factory
            if (pOutRasterWorkspaceFactory != null)
                ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOutRasterWorkspaceFactory);
        }
    }
}
