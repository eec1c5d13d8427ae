/*
 * Builds candidate-site polygon layers for one BMP from raster inputs (impervious cover, DEM slope
 * and DEM flow) and intersects such layers. Each Generate method obtains or derives a raster,
 * turns it into polygons with RasterUtilities.ConvertRastertoFeature, selects polygons by a
 * GRIDCODE-based condition, writes the selection to a shapefile and adds a new visible layer over
 * it to the focus map. Get_Intersect_FeatureLayer then overlays two such layers by their map
 * names. The methods share the form's Settings, _bMPCriteria, strResult and m_application.
 * Failures are shown in a message box and logged, and the caller usually receives null.
 */
#region Using Directives
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Xml.XPath;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Analyst3D;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.NetworkAnalyst;
using ESRI.ArcGIS.CartoUI;
using ESRI.ArcGIS.SpatialAnalyst;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.AnalysisTools;

#endregion

namespace BMPSitingTool.Forms
{
    public partial class FrmBMPSitingCriteria : Form
    {
        #region create Impervious feature polygon layer
        /// <summary>
        /// Returns null when the impervious data can't be copied to the cache folder or when no
        /// polygon meets the BMP's impervious condition; otherwise returns the layer it added to
        /// the map.
        /// </summary>
        private IFeatureLayer GenerateImperviousLayer(BMPSitingTool.Classes.BMPobj oBMP)
        {
            IMxDocument pDoc = (IMxDocument)m_application.Document;
            IMap pMap = pDoc.FocusMap;
            IFeatureLayer pRasterFLayer = null;
            IFeatureLayer pNewFeatureLayer = null;
            try
            {
                // The copy has to succeed first, because the polygon lookup and the conversion
                // below read from the folders in Settings.
                if (BMPSitingTool.Utilities.SitingToolUtilities.Copy_RasterData_toCachefolder(Settings.Imperviousdata, Settings, pMap) == false)
                {
                    MessageBox.Show(this, "The Impervious layer could not be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return null;
                }

                // Reuses an existing polygon version named Imperviousdata + "_Ras" from the parent
                // working folder, and converts the raster only when that lookup returns null.
                pRasterFLayer = BMPSitingTool.Utilities.SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent, Settings.Imperviousdata + "_Ras");
                if (pRasterFLayer == null)
                {
                    pRasterFLayer = new FeatureLayer();
                    pRasterFLayer.FeatureClass = BMPSitingTool.Utilities.RasterUtilities.ConvertRastertoFeature(Settings.Rasterfolder, Settings.Imperviousdata, false, false, oBMP.BMPName, Settings, _bMPCriteria, pMap);
                }

                IQueryFilter pFilter;
                pFilter = new QueryFilter();
                // DC_IMP is appended straight after "GRIDCODE ", so it has to carry its own
                // operator and value; for example, a DC_IMP of "<= 3" gives the where clause
                // "GRIDCODE <= 3".
                pFilter.WhereClause = "GRIDCODE " + oBMP.DC_IMP;
                IFeatureSelection pFSelect = (IFeatureSelection)pRasterFLayer;
                // esriSelectionResultAdd merges with any selection the layer already holds. The
                // slope method uses esriSelectionResultNew, which replaces it.
                pFSelect.SelectFeatures(pFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
                ISelectionSet selectionSet = pFSelect.SelectionSet;
                // An empty selection is only logged, with no message box, and null is returned.
                // The finally block still releases pRasterFLayer.
                if (selectionSet.Count == 0)
                {
                    BMPSitingTool.Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "No features satisfy impervious criteria for " + oBMP.BMPName + ".");
                    return null;
                }
                //export selected features to shapefile  
                IFeatureClass TmpfClass = Get_ExportedShapefile(pRasterFLayer, strResult + "IMP_Filter", true);

                //add to map
                pMap.ClearSelection();
                // The selection was exported above to strResult + "IMP_Filter", and the map
                // selection is cleared before the result is added. The new layer wraps the
                // exported class, so releasing pRasterFLayer in finally leaves it usable.
                pNewFeatureLayer = new FeatureLayer();
                pNewFeatureLayer.FeatureClass = TmpfClass;
                pNewFeatureLayer.Visible = true;
                // The layer takes the feature class alias as its name. Get_Intersect_FeatureLayer
                // passes layer names to the geoprocessor, so this name is how the layer is found
                // later.
                pNewFeatureLayer.Name = TmpfClass.AliasName;
                pMap.AddLayer(pNewFeatureLayer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at GenerateImperviousLayer: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                BMPSitingTool.Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateImperviousLayer: " + ex.Message);
            }
            finally
            {
                if (pRasterFLayer != null)
                {
                    // Runs on every exit, including the early returns, and frees only the
                    // intermediate impervious polygon layer.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterFLayer);
                }
            }
            return pNewFeatureLayer;
        }
        #endregion

        #region Create Slope feature polygon layer
        /// <summary>
        /// Returns null when the DEM layer isn't in the map, when no slope polygon is selected, or
        /// when the filtered copy can't be made.
        /// </summary>
        private IFeatureLayer GenerateDEMSlopeLayer(BMPSitingTool.Classes.BMPobj oBMP)
        {
            IMxDocument pDoc = (IMxDocument)m_application.Document;
            IMap pMap = pDoc.FocusMap;
            IRaster pSlpRaster = null;
            IFeatureClass pFClass = null;
            IFeatureLayer pFeatureLayerRasterFLayer = null;
            IRasterLayer pRasterLyr = null;
            IFeatureLayer pNewFeatureLayer = null;
            try
            {
                // A null result means no slope raster exists on disk yet. The branch below then
                // computes one before converting it.
                pSlpRaster = BMPSitingTool.Utilities.RasterUtilities.OpenRasterDatasetFromDisk(Resource.SLOPE, Settings);
                pRasterLyr = (IRasterLayer)BMPSitingTool.Utilities.SitingToolUtilities.GetInputFeatureLayer(Settings.DEMdata, pMap);
               
                // The DEM check comes before the slope check, so a missing DEM layer aborts even
                // when a slope raster is already on disk.
                if (pRasterLyr == null)
                {
                    MessageBox.Show(this, "The Elevation grid layer could not be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return null;
                }

                if (pSlpRaster == null)
                {
                    pFeatureLayerRasterFLayer = new FeatureLayer();
                    // Calculate_Slope receives a factor derived from the map units. Both branches
                    // then convert the same Resource.SLOPE raster, and they differ only in whether
                    // the slope is computed first.
                    Double dblScaleFactor = Get_Scale_Factor(pMap.MapUnits);
                    BMPSitingTool.Utilities.RasterUtilities.Calculate_Slope(pRasterLyr, dblScaleFactor, Settings, pMap);
                    pFClass = BMPSitingTool.Utilities.RasterUtilities.ConvertRastertoFeature(Settings.Rasterfolder, Resource.SLOPE, true, false, oBMP.BMPName, Settings, _bMPCriteria, pMap);
                    pFeatureLayerRasterFLayer.FeatureClass = pFClass;
                }
                else
                {
                    pFeatureLayerRasterFLayer = new FeatureLayer();
                    pFClass = BMPSitingTool.Utilities.RasterUtilities.ConvertRastertoFeature(Settings.Rasterfolder, Resource.SLOPE, true, false, oBMP.BMPName, Settings, _bMPCriteria, pMap);
                    pFeatureLayerRasterFLayer.FeatureClass = pFClass;
                }

                // After this rename the slope values live in Slope_W, and both the where clause
                // below and the copy expression refer to that field.
                updateColumnName(pFeatureLayerRasterFLayer, "GRIDCODE", "Slope_W");

                IQueryFilter pFilter;
                pFilter = new ESRI.ArcGIS.Geodatabase.QueryFilterClass();
                // Selects every polygon whose Slope_W is greater than -1. esriSelectionResultNew
                // discards any earlier selection on this layer.
                pFilter.WhereClause = "Slope_W>-1";
                IFeatureSelection pFSelect = (IFeatureSelection)pFeatureLayerRasterFLayer;
                pFSelect.SelectFeatures(pFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                ISelectionSet selectionSet = pFSelect.SelectionSet;
                if (selectionSet.Count == 0)
                {
                    BMPSitingTool.Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "No features satisfy slope criteria for " + oBMP.BMPName + ".");
                    return null;
                }
                //export selected features to shapefile
                IFeatureClass pOut_FeatClass = Get_CopySelectedShapefile(pFClass.AliasName, "Slope_Filter_" + Convert.ToString(BMPSitingTool.Utilities.SitingToolGlobal.appCount) + "_" + Convert.ToString(BMPSitingTool.Utilities.SitingToolGlobal.slopeFilterCount), "Slope_W=-1", false);
               
                // The copy above names its output from two global counters; for example, appCount
                // 2 and slopeFilterCount 5 give "Slope_Filter_2_5". It passes "Slope_W=-1" as the
                // expression. A null result is both shown and logged before returning null.
                if (pOut_FeatClass == null)
                {
                    MessageBox.Show(this, "DEM Slope Layer not generated for " + oBMP.BMPName + ". ", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    BMPSitingTool.Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "DEM Slope Layer not generated for " + oBMP.BMPName + ". ");
                    return null;
                }
                //add to map
                pMap.ClearSelection();
                pNewFeatureLayer = new FeatureLayer();
                pNewFeatureLayer.FeatureClass = pOut_FeatClass;
                pNewFeatureLayer.Visible = true;
                pNewFeatureLayer.Name = pOut_FeatClass.AliasName;
                pMap.AddLayer(pNewFeatureLayer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at GenerateDEMSlopeLayer: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                BMPSitingTool.Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateDEMSlopeLayer: " + ex.Message);
            }
            finally
            {
                // Releases the DEM layer taken from the map and the intermediate polygon layer.
                // The returned layer wraps a different feature class.
                if (pRasterLyr != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterLyr);
                }
                if (pFeatureLayerRasterFLayer != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureLayerRasterFLayer);
                }

            }

            return pNewFeatureLayer;
        }

        #endregion

        #region Create Drainage Area feature layer
        /// <summary>
        /// Create Drainage Area feature layer
        /// </summary>
        private IFeatureLayer GenerateDEMDrainageLayer(BMPSitingTool.Classes.BMPobj oBMP)
        {
            IMxDocument pDoc = (IMxDocument)m_application.Document;
            IMap pMap = pDoc.FocusMap;
            IFeatureLayer pNewFeatureLayer = null;
            IRasterLayer pRasterLyr = null;
            IFeatureLayer  pFeatureLayerRasterFLayer = null;
            try
            {
                // A null flow raster means flow data hasn't been derived yet. In that case both
                // flow direction and accumulation are created from the DEM raster before
                // conversion.
                IRaster pFlowDirRaster = BMPSitingTool.Utilities.RasterUtilities.OpenRasterDatasetFromDisk(Resource.FLOW, Settings);
                pRasterLyr = (IRasterLayer)BMPSitingTool.Utilities.SitingToolUtilities.GetInputFeatureLayer(Settings.DEMdata, pMap);
               
                if (pRasterLyr == null)
                {
                    MessageBox.Show(this, "The Elevation grid layer could not be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return null;
                }

                if (pFlowDirRaster == null)
                {
                    pFeatureLayerRasterFLayer = new FeatureLayer();
                    // Flow direction and accumulation are written first, because the conversion on
                    // the next line reads the Resource.FLOW raster from Settings.Rasterfolder.
                    BMPSitingTool.Utilities.RasterUtilities.Create_FlowDirectionandAccumulation(pRasterLyr.Raster, Settings, pMap);
                    pFeatureLayerRasterFLayer.FeatureClass = BMPSitingTool.Utilities.RasterUtilities.ConvertRastertoFeature(Settings.Rasterfolder, Resource.FLOW, true, true, oBMP.BMPName, Settings, _bMPCriteria, pMap);
                }
                else
                {
                    // In this branch the conversion's return value is discarded. The polygon layer
                    // is instead loaded by the name Resource.FLOWRas from the parent working
                    // folder, so this relies on the conversion having written under that name.
                    BMPSitingTool.Utilities.RasterUtilities.ConvertRastertoFeature(Settings.Rasterfolder, Resource.FLOW, true, true, oBMP.BMPName, Settings, _bMPCriteria, pMap);
                    pFeatureLayerRasterFLayer = BMPSitingTool.Utilities.SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent, Resource.FLOWRas);
                }

                IQueryFilter pFilter;
                pFilter = new ESRI.ArcGIS.Geodatabase.QueryFilterClass();
                // Only polygons whose GRIDCODE equals 1 are selected, and they are added to any
                // existing selection on the layer.
                pFilter.WhereClause = "GRIDCODE=1";
                IFeatureSelection pFSelect = (IFeatureSelection)pFeatureLayerRasterFLayer;
                pFSelect.SelectFeatures(pFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
                ISelectionSet selectionSet = pFSelect.SelectionSet;
                if (selectionSet.Count == 0)
                {
                    BMPSitingTool.Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "No features satisfy drainage area criteria for " + oBMP.BMPName + ".");
                    return null;
                }
                //export selected features to shapefile
                IFeatureClass pOut_FeatClass = Get_CopySelectedShapefile(pFeatureLayerRasterFLayer.FeatureClass.AliasName, "Flow_Filter", "GRIDCODE<>1", true);

                //add to map
                pMap.ClearSelection();
                // The filtered copy above is named "Flow_Filter" and receives "GRIDCODE<>1" as its
                // expression. The map selection is cleared before the new layer is added.
                pNewFeatureLayer = new FeatureLayer();
                pNewFeatureLayer.FeatureClass = pOut_FeatClass;
                pNewFeatureLayer.Visible = true;
                pNewFeatureLayer.Name = pOut_FeatClass.AliasName;
                pMap.AddLayer(pNewFeatureLayer);
                
                // The intermediate polygon layer is removed from the map after the result has been
                // added, and the finally block then releases it.
                pMap.DeleteLayer(pFeatureLayerRasterFLayer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at GenerateDEMDrainageLayer: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                BMPSitingTool.Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateDEMDrainageLayer: " + ex.Message);
            }
            finally
            {
                if (pRasterLyr != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterLyr);
                }
                if (pFeatureLayerRasterFLayer != null  )
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureLayerRasterFLayer);
                }
            }
            return pNewFeatureLayer;
        }
        #endregion

        #region Intersect of two Feature layers and get results
        /// <summary>
        /// Intersects the result and returns a feature layer
        /// </summary>
        private IFeatureLayer Get_Intersect_FeatureLayer(IFeatureLayer pInputFeatLayer, IFeatureLayer pOverlayLayer, string strResultName)
        {
            IFeatureLayer pOutLayer = null;
            IMxDocument pDoc;
            IMap pMap;

            // The non-short-circuit | evaluates both null checks. Either input being null returns
            // null at once, without a message or a log entry.
            if (pInputFeatLayer == null | pOverlayLayer == null)
            {
                return null;
            }

            pDoc = (IMxDocument)m_application.Document;
            pMap = pDoc.FocusMap;

            IFeatureClass pOutfClass = null;
            IFeatureLayer pOutInterLyr = null;
            try
            {
                // The adjusted name is used both for the output shapefile path and for the map
                // lookup below, so the two stay in step.
                strResultName = Get_Available_name(strResultName);
                Geoprocessor gp = new Geoprocessor();
                Intersect objIntersectTool = new Intersect();
                // The inputs are passed as map layer names joined by ";", for example
                // "LayerA;LayerB". The geoprocessor therefore resolves them by name rather than by
                // the layer objects.
                objIntersectTool.in_features = pInputFeatLayer.Name + ";" + pOverlayLayer.Name;
                // The output is a shapefile in the parent working folder: WorkingfolderParent, a
                // backslash, the result name, then Resource.ShapeFileExt.
                objIntersectTool.out_feature_class = Settings.WorkingfolderParent + @"\" + strResultName + Resource.ShapeFileExt;
                objIntersectTool.join_attributes = Resource.ALL;
                gp.Execute(objIntersectTool, null);

                // The output is looked up by name in the map, which relies on the geoprocessor
                // adding its result to the map; if it does not, this lookup yields null and the
                // next line throws into the catch below.
                //check for non-existant intersections to remove empty layers from display.   
                pOutInterLyr = (IFeatureLayer)BMPSitingTool.Utilities.SitingToolUtilities.GetInputFeatureLayer(strResultName, pMap);
                pOutfClass = pOutInterLyr.FeatureClass;

                // FeatureCount(null) counts all features. With no overlap, the empty result layer
                // is removed from the display and null is returned.
                if (pOutfClass.FeatureCount(null) == 0)
                {
                    pMap.DeleteLayer(pOutInterLyr);
                    pOutInterLyr = null;
                }

                pOutLayer = pOutInterLyr;

                return pOutLayer;

            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at Get_Intersect_FeatureLayer: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                BMPSitingTool.Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Get_Intersect_FeatureLayer: " + ex.Message);
            }
            // pOutLayer is assigned only just before the return inside try, so reaching this line
            // after an exception returns null. Callers therefore get null for missing inputs, an
            // empty overlap and an error alike.
            return pOutLayer;
        }
        #endregion



    }
}
