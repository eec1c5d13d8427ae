/*
 * Runs the map-overlay analysis for one selected BMP type, checks that the map holds the input
 * data the selected BMPs need, and deletes temporary working datasets. Generate_One_BMP starts
 * from a polygon layer covering the whole extent. For each criterion whose state flag is "1" and
 * whose input setting is non-empty, it builds a criterion layer and intersects it with the running
 * result, and that intersection becomes the new result. CheckData_Availability is the pre-check
 * run against the map's layers and tables, and FinalCleanupLayers removes shared and per-index
 * datasets afterwards. These members share the strResult field, the SitingToolGlobal.appCount
 * naming suffix and the Settings.WorkingfolderParent folder where temporary data lives.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.AnalysisTools;

using BMPSitingTool.Classes;
using BMPSitingTool.Common;
using BMPSitingTool.Utilities;



namespace BMPSitingTool.Forms
{
    public partial class FrmBMPSitingCriteria : Form
    {
     //---------------------------------------------------------------------
        private void FinalCleanupLayers()
        {
            IMxDocument mxDocument = (IMxDocument)m_application.Document;
            IMap map = mxDocument.FocusMap;
            try
            {
                // The soil and raster land-use tables are removed first, then the datasets named
                // directly by the settings, then the numbered copies handled by the loop below.
                SitingToolUtilities.Delete_Table(Settings.WorkingfolderParent, Settings.SoilTable);
                SitingToolUtilities.Delete_Table(Settings.WorkingfolderParent, Settings.RasterLanduseTable);

                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Resource.SLOPERas);
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Soildata + "_Join");
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Roaddata);
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Streamdata);
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.WTdata);
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata);
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landownerdata);
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Soildata);
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.RasterLanduseData);
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Imperviousdata);

                // Deletes suffixed datasets named "<setting>_<i>" for every i from 0 through
                // SelectedBMP.Count inclusive. With 3 selected BMPs, suffixes _0, _1, _2 and _3
                // are tried, so Count + 1 names per input.
                for (int i = 0; i <= _selectedBMPType.SelectedBMP.Count; i++)
                {
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.WTdata + "_" + Convert.ToString(i));
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landusedata + "_" + Convert.ToString(i));
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Landownerdata + "_" + Convert.ToString(i));
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Soildata + "_" + Convert.ToString(i));
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.RasterLanduseData + "_" + Convert.ToString(i));
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, Settings.Imperviousdata + "_" + Convert.ToString(i));
                }
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining deletions. It is reported to the user and the
                // log, not rethrown, so the caller carries on.
                MessageBox.Show(this, "Error at FinalCleanupLayers: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at FinalCleanupLayers: " + ex.Message);
            }
        }

        /// <summary>
        /// Finishes a result layer for display. It renames the layer, passes it through
        /// Clean_Layer, styles the returned layer, then clears the map selection and refreshes the
        /// view and table of contents. The name comes from the strResult field, which
        /// Generate_One_BMP sets before calling this. For example, strResult "X" with appCount 2
        /// gives a layer named "X2". Errors are shown and logged but not rethrown, so the caller
        /// still records the BMP as displayed.
        /// </summary>
        private void DisplayResults(IFeatureLayer pTempResultLayer, string strBMPType)
        {
            try
            {
                pTempResultLayer.Name = strResult + Convert.ToString(SitingToolGlobal.appCount);
                
                // Clean_Layer returns the layer that is used from here on, so the style is applied
                // to its result and not to the layer passed in.
                pTempResultLayer = Clean_Layer(pTempResultLayer);

                // Apply Style to the temporary Origial Para Layer
                ChangeStyle(pTempResultLayer);



                IMxDocument mxDocument = (IMxDocument)m_application.Document;
                IMap map = mxDocument.FocusMap;
                IActiveView activeView = mxDocument.ActiveView;
                // Clearing the selection before the refresh means the redraw shows the new result
                // without leftover selection highlights.
                map.ClearSelection();
                activeView.Refresh();
                mxDocument.UpdateContents();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this,"Error at DisplayResults: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at DisplayResults: " + ex.Message);
            }
        }


        /// <summary>
        /// Builds the candidate-site layer for one BMP type by narrowing a whole-extent layer
        /// through successive intersections, one per enabled criterion. The criteria run in a fixed
        /// order: road, stream, water table, soil group, land use, raster land use, land ownership,
        /// impervious, DEM drainage and DEM slope. After each intersection, the previous result and
        /// the criterion layer are removed from the map and from the working folder. If an
        /// intersection returns null, the method cleans up, adjusts the progress bar and returns
        /// without adding anything to pcolResult. On success, pcolResult receives the BMP's layer
        /// name.
        /// </summary>
        private void Generate_One_BMP(string strOriBMPType, ref ArrayList pcolResult)
        {
            IMxDocument mxDocument = (IMxDocument)m_application.Document;
            IMap map = mxDocument.FocusMap;
            IActiveView activeView = (IActiveView)map;
            activeView.Refresh();
            mxDocument.UpdateContents();


            //Delete the BMP if exist
            var layer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer((strOriBMPType + Convert.ToString(SitingToolGlobal.appCount)), map);
            // The lookup uses the original type name plus appCount, so only a layer with exactly
            // that name is removed.
            map.DeleteLayer(layer);

            bool ready_to_show = true;
            BMPobj oBMP = null;

            // The returned criteria object carries one state string per criterion, and the value
            // "1" switches that criterion on in the blocks below.
            oBMP = _bMPCriteria.GetOneBMP(strOriBMPType);
            string strBMPType = GetBMPLayerNameFromTypeName(strOriBMPType);
            // strResult is a form field. It prefixes every intermediate intersection name here and
            // is read again by DisplayResults to name the final layer.
            strResult = strBMPType;


            //' temp feature class for every BMP
            IFeatureLayer pTempResultLayer = null;
            IFeatureLayer pTempRoadLayer = null;
            IFeatureLayer pTempStreamLayer = null;
            IFeatureLayer pTempWTLayer = null;
            IFeatureLayer pTempHSGLayer = null;
            IFeatureLayer pTempLanduseLayer = null;
            IFeatureLayer pTempRasterLanduseLayer = null;
            IRasterLayer pTempRasterLayer = null;
            IFeatureLayer pTempLandownerLayer = null;
            IFeatureLayer pTempImperviousLayer = null;
            IFeatureLayer pTempDEMDrainageLaye = null;
            IFeatureLayer pTempDEMSlopeLaye = null;

            // The starting layer is named "<LayerWholeExtent>_<appCount>_<createdSoilCount>". For
            // appCount 2 and createdSoilCount 1 that gives "<LayerWholeExtent>_2_1". Every enabled
            // criterion narrows this geometry further.
            pTempResultLayer = GenerateLayerWholeExtent(Settings.WorkingfolderParent, Resource.LayerWholeExtent + "_" + Convert.ToString(SitingToolGlobal.appCount) + "_" + Convert.ToString(SitingToolGlobal.createdSoilCount));

            // Each criterion block has the same shape. It advances the progress bar once, builds
            // the criterion layer, and intersects it with the current result under a name such as
            // "<strResult>_Road_<appCount>". It then deletes both inputs, and either adopts the
            // intersection or bails out. A criterion is skipped when its flag is not "1" or when
            // its input setting is empty.
            if (oBMP.DC_RB_State == "1" & !string.IsNullOrEmpty(Settings.Roaddata))
            {
                UpdateProgressBar();
                //'Generate_Road
                pTempRoadLayer = GenerateRoadLayer(oBMP);
                IFeatureLayer pInterLayer1 = null;
                pInterLayer1 = Get_Intersect_FeatureLayer(pTempResultLayer, pTempRoadLayer, strResult  + "_Road_" + Convert.ToString(SitingToolGlobal.appCount));
                // Both inputs are deleted whether or not the intersection succeeded, so from here
                // on only pInterLayer1 can hold the result. Deletion uses the layer's Name as the
                // dataset name in the working folder.
                if (pTempResultLayer != null)
                {
                    map.DeleteLayer(pTempResultLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempResultLayer.Name);
                }
                if (pTempRoadLayer != null)
                {
                    map.DeleteLayer(pTempRoadLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempRoadLayer.Name);
                }
                if (pInterLayer1 != null)
                {
                    pTempResultLayer = pInterLayer1;
                }
                else
                {
                    // On a null intersection the BMP is abandoned. The remaining criteria are not
                    // run, the shared cleanup runs, and AdjustProgressBar receives the progress
                    // count stored for this BMP type. Returning here leaves pcolResult unchanged.
                    ready_to_show = false;
                    CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
                    AdjustProgressBar(numProgressEachBMP[strOriBMPType]);
                    return;
                }
            }

            // Stream criterion: the same pattern, producing "<strResult>_Stream_<appCount>" from
            // the road-narrowed result, or from the whole extent if the road step was skipped.
            if (oBMP.DC_SB_State == "1" & !string.IsNullOrEmpty(Settings.Streamdata))
            {
                UpdateProgressBar();
                pTempStreamLayer = GenerateStreamLayer(oBMP);
                IFeatureLayer pInterLayer2 = null;
                pInterLayer2 = Get_Intersect_FeatureLayer(pTempResultLayer, pTempStreamLayer, strResult + "_Stream_" + Convert.ToString(SitingToolGlobal.appCount));
                if (pTempResultLayer != null)
                {
                    map.DeleteLayer(pTempResultLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempResultLayer.Name);
                }
                if (pTempStreamLayer != null)
                {
                    map.DeleteLayer(pTempStreamLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempStreamLayer.Name);
                }
                if (pInterLayer2 != null)
                {
                    pTempResultLayer = pInterLayer2;
                }
                else
                {
                    ready_to_show = false;
                    CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
                    AdjustProgressBar(numProgressEachBMP[strOriBMPType]);
                    return;
                }
            }

            // Water-table criterion. pTempWTLayer stays assigned after its dataset is deleted and
            // is passed on to CleanupLayers along with the others.
            if (oBMP.DC_WT_State == "1" & !string.IsNullOrEmpty(Settings.WTdata))
            {
                UpdateProgressBar();
                pTempWTLayer = GenerateWTLayer(oBMP);
                IFeatureLayer pInterLayer3 = null;
                pInterLayer3 = Get_Intersect_FeatureLayer(pTempResultLayer, pTempWTLayer, strResult + "_WT_" + Convert.ToString(SitingToolGlobal.appCount));
                if (pTempResultLayer != null)
                {
                    map.DeleteLayer(pTempResultLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempResultLayer.Name);
                }
                if (pTempWTLayer != null)
                {
                    map.DeleteLayer(pTempWTLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempWTLayer.Name);
                }
                if (pInterLayer3 != null)
                {
                    pTempResultLayer = pInterLayer3;
                }
                else
                {
                    ready_to_show = false;
                    CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
                    AdjustProgressBar(numProgressEachBMP[strOriBMPType]);
                    return;
                }
            }
            // Hydrologic soil group criterion, gated on the soil dataset setting. Its intersection
            // is named with the "_HG_" tag.
            if (oBMP.DC_HG_State == "1" & !string.IsNullOrEmpty(Settings.Soildata))
            {
                UpdateProgressBar();
                pTempHSGLayer = GenerateHSGLayer(oBMP);
                IFeatureLayer pInterLayer4 = null;
                pInterLayer4 = Get_Intersect_FeatureLayer(pTempResultLayer, pTempHSGLayer, strResult + "_HG_" + Convert.ToString(SitingToolGlobal.appCount));
                if (pTempResultLayer != null)
                {
                    map.DeleteLayer(pTempResultLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempResultLayer.Name);
                }
                if (pTempHSGLayer != null)
                {
                    map.DeleteLayer(pTempHSGLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempHSGLayer.Name);
                }
                if (pInterLayer4 != null)
                {
                    pTempResultLayer = pInterLayer4;
                }
                else
                {
                    ready_to_show = false;
                    CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
                    AdjustProgressBar(numProgressEachBMP[strOriBMPType]);
                    return;
                }

            }

            // Vector land-use criterion, gated on Landusedata and tagged "_BB_".
            if (oBMP.DC_BB_State == "1" & !string.IsNullOrEmpty(Settings.Landusedata))
            {
                UpdateProgressBar();
                pTempLanduseLayer = GenerateLanduseLayer(oBMP);
                IFeatureLayer pInterLayer5 = null;
                pInterLayer5 = Get_Intersect_FeatureLayer(pTempResultLayer, pTempLanduseLayer, strResult + "_BB_" + Convert.ToString(SitingToolGlobal.appCount));
                if (pTempResultLayer != null)
                {
                    map.DeleteLayer(pTempResultLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempResultLayer.Name);
                }
                if (pTempLanduseLayer != null)
                {
                    map.DeleteLayer(pTempLanduseLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempLanduseLayer.Name);
                }
                if (pInterLayer5 != null)
                {
                    pTempResultLayer = pInterLayer5;
                }
                else
                {
                    ready_to_show = false;
                    CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
                    AdjustProgressBar(numProgressEachBMP[strOriBMPType]);
                    return;
                }

            }

            // Raster land-use criterion. Its generator returns a feature layer, so it can be
            // intersected like the vector criteria. The output is tagged "_Landuse_".
            if (oBMP.DC_RLU_State == "1" & !string.IsNullOrEmpty(Settings.RasterLanduseData))
            {
                UpdateProgressBar();
                pTempRasterLanduseLayer = GenerateRasterLanduseLayer(oBMP);
                IFeatureLayer pInterLayer = null;
                pInterLayer = Get_Intersect_FeatureLayer(pTempResultLayer, pTempRasterLanduseLayer, strResult + "_Landuse_" + Convert.ToString(SitingToolGlobal.appCount));
                if (pTempResultLayer != null)
                {
                    map.DeleteLayer(pTempResultLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempResultLayer.Name);
                }
                if (pTempRasterLanduseLayer != null)
                {
                    map.DeleteLayer(pTempRasterLanduseLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempRasterLanduseLayer.Name);
                }
                if (pInterLayer != null)
                {
                    pTempResultLayer = pInterLayer;
                }
                else
                {
                    ready_to_show = false;
                    CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
                    AdjustProgressBar(numProgressEachBMP[strOriBMPType]);
                    return;
                }

            }

            // Land-ownership criterion, tagged "_LO_".
            if (oBMP.DC_LO_State == "1" & !string.IsNullOrEmpty(Settings.Landownerdata))
            {
                UpdateProgressBar();
                pTempLandownerLayer = GenerateLandownerLayer(oBMP);
                IFeatureLayer pInterLayer6 = null;
                pInterLayer6 = Get_Intersect_FeatureLayer(pTempResultLayer, pTempLandownerLayer, strResult + "_LO_" + Convert.ToString(SitingToolGlobal.appCount));
                if (pTempResultLayer != null)
                {
                    map.DeleteLayer(pTempResultLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempResultLayer.Name);
                }
                if (pTempLandownerLayer != null)
                {
                    map.DeleteLayer(pTempLandownerLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempLandownerLayer.Name);
                }
                if (pInterLayer6 != null)
                {
                    pTempResultLayer = pInterLayer6;
                }
                else
                {
                    ready_to_show = false;
                    CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
                    AdjustProgressBar(numProgressEachBMP[strOriBMPType]);
                    return;
                }
            }

            // Impervious criterion, gated on Imperviousdata. CheckData_Availability looks this
            // input up as a raster layer.
            if (oBMP.DC_IMP_State == "1" & !string.IsNullOrEmpty(Settings.Imperviousdata))
            {
                UpdateProgressBar();
                pTempImperviousLayer = GenerateImperviousLayer(oBMP);
                IFeatureLayer pInterLayer7 = null;
                pInterLayer7 = Get_Intersect_FeatureLayer(pTempResultLayer, pTempImperviousLayer, strResult + "_IMP_" + Convert.ToString(SitingToolGlobal.appCount));
                if (pTempResultLayer != null)
                {
                    map.DeleteLayer(pTempResultLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempResultLayer.Name);
                }
                if (pTempImperviousLayer != null)
                {
                    map.DeleteLayer(pTempImperviousLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempImperviousLayer.Name);
                }
                if (pInterLayer7 != null)
                {
                    pTempResultLayer = pInterLayer7;
                }
                else
                {
                    ready_to_show = false;
                    CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
                    AdjustProgressBar(numProgressEachBMP[strOriBMPType]);
                    return;
                }

            }

            // The DEM is copied into the cache folder once, before either DEM-based step, when
            // drainage or slope is enabled. With both enabled, one copy serves both.
            if ( (oBMP.DC_DS_State == "1" | oBMP.DC_DA_State == "1") & !string.IsNullOrEmpty(Settings.DEMdata))
            {
                SitingToolUtilities.Copy_RasterData_toCachefolder(Settings.DEMdata, Settings, map);
            }


            // Drainage-area criterion from the DEM, tagged "_Flow_". It runs before the slope
            // step, so the slope step intersects with the drainage-narrowed result.
            if (oBMP.DC_DA_State == "1" & !string.IsNullOrEmpty(Settings.DEMdata))
            {
                UpdateProgressBar();
                pTempDEMDrainageLaye = GenerateDEMDrainageLayer(oBMP);
                IFeatureLayer pInterLayer8 = null;
                pInterLayer8 = Get_Intersect_FeatureLayer(pTempResultLayer, pTempDEMDrainageLaye, strResult + "_Flow_" + Convert.ToString(SitingToolGlobal.appCount));
                if (pTempResultLayer != null)
                {
                    map.DeleteLayer(pTempResultLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempResultLayer.Name);
                }
                if (pTempDEMDrainageLaye != null)
                {
                    map.DeleteLayer(pTempDEMDrainageLaye);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempDEMDrainageLaye.Name);
                }
                if (pInterLayer8 != null)
                {
                    pTempResultLayer = pInterLayer8;
                }
                else
                {
                    ready_to_show = false;
                    CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
                    AdjustProgressBar(numProgressEachBMP[strOriBMPType]);
                    return;
                }

            }

            // Slope criterion from the DEM, the last narrowing step. Its intersection, tagged
            // "_Slope_", becomes the final result when enabled.
            if (oBMP.DC_DS_State == "1" & !string.IsNullOrEmpty(Settings.DEMdata))
            {
                UpdateProgressBar();
                pTempDEMSlopeLaye = GenerateDEMSlopeLayer(oBMP);
                IFeatureLayer pInterLayer9 = null;
                pInterLayer9 = Get_Intersect_FeatureLayer(pTempResultLayer, pTempDEMSlopeLaye, strResult + "_Slope_" + Convert.ToString(SitingToolGlobal.appCount));
                if (pTempResultLayer != null)
                {
                    map.DeleteLayer(pTempResultLayer);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempResultLayer.Name);
                }
                if (pTempDEMSlopeLaye != null)
                {
                    map.DeleteLayer(pTempDEMSlopeLaye);
                    SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent, pTempDEMSlopeLaye.Name);
                }
                if (pInterLayer9 != null)
                {
                    pTempResultLayer = pInterLayer9;
                }
                else
                {
                    ready_to_show = false;
                    CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
                    AdjustProgressBar(numProgressEachBMP[strOriBMPType]);
                    return;
                }

            }

            // These two weight-field names are passed to summarizeWeights along with the final
            // result layer.
            string[] pArrayFilterFld = {"HYDGRP_W", "Slope_W"};
            // The result can still be null if GenerateLayerWholeExtent returned null and no
            // criterion block replaced it, so the summary is skipped in that case.
            if (pTempResultLayer != null)
            {
                summarizeWeights(pTempResultLayer, pArrayFilterFld);
            }
            // The BMP's layer name is added to pcolResult only after DisplayResults runs. The
            // caller therefore sees only types that reached display.
            if (ready_to_show)
            {
                DisplayResults(pTempResultLayer, strOriBMPType);
                pcolResult.Add(strBMPType);
            }
            // Cleanup runs on the success path as well as on every early return, and one final
            // progress step marks this BMP as finished.
            CleanupLayers(pTempRasterLayer, pTempImperviousLayer, pTempWTLayer, pTempLanduseLayer, pTempDEMDrainageLaye, pTempRasterLanduseLayer, pTempDEMSlopeLaye);
            UpdateProgressBar();
        }

        ///////////////////////////////////////////////////



        public bool CheckData_Availability()
        {
            // Returns true only if every input needed by at least one selected BMP, and whose
            // checkbox is enabled, is present in the focus map. The first missing item is reported
            // and ends the check.
            IMxDocument mxDocument = (IMxDocument)m_application.Document;
            IMap map = mxDocument.FocusMap;
            // Declared outside the try so the finally block can release whichever table and layer
            // references were assigned last.
            var tableObj = default(ITable);
            var layerObj = default(ILayer);
            try
            {


                // First pass: OR together each criterion flag across all selected BMPs. One BMP
                // that needs roads is enough to require the road layer.
                var selectBMPoriList = _selectedBMPType.SelectedBMP.GetEnumerator();
                bool RoadIsNeed = false;
                bool StreamIsNeed = false;
                bool DemIsNeed = false;
                bool SoilisNeed = false;
                bool RasterIsNeed = false;
                bool LanduseIsNeed = false;
                bool WTisNeed = false;
                bool LandownerIsNeed = false;
                bool RasterLanduseIsNeed = false;

                while (selectBMPoriList.MoveNext())
                {
                    var oBMP = BMPCriteria.GetOneBMP(selectBMPoriList.Current.ToString());
                    if (oBMP.DC_RB_State == "1")
                        RoadIsNeed = true;
                    if (oBMP.DC_SB_State == "1")
                        StreamIsNeed = true;
                    // Either drainage area or slope makes the DEM necessary, matching the single
                    // DEM copy in Generate_One_BMP.
                    if (oBMP.DC_DA_State == "1" | oBMP.DC_DS_State == "1")
                        DemIsNeed = true;
                    if (oBMP.DC_HG_State == "1")
                        SoilisNeed = true;
                    // The impervious flag sets RasterIsNeed, because the impervious input is
                    // looked up below as a raster layer.
                    if (oBMP.DC_IMP_State == "1")
                        RasterIsNeed = true;
                    if (oBMP.DC_BB_State == "1")
                        LanduseIsNeed = true;
                    if (oBMP.DC_WT_State == "1")
                        WTisNeed = true;
                    if (oBMP.DC_LO_State == "1")
                        LandownerIsNeed = true;
                    if (oBMP.DC_RLU_State == "1")
                        RasterLanduseIsNeed = true;
                }

                // Road Layer 
                if ((RoadIsNeed & chkRB.Enabled))
                {
                    // A check runs only when a selected BMP needs the data and the matching
                    // checkbox is enabled. If DC_RB_State is "1" but chkRB is disabled, the road
                    // layer is not looked for. A missing layer returns false at once, skipping all
                    // later checks.
                    layerObj = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Roaddata, map);
                    if ((layerObj == null))
                    {
                        MessageBox.Show(this, "Road Layer cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }

                // Stream Layer
                if ((StreamIsNeed & chkSB.Enabled))
                {
                    layerObj = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata, map);
                    if ((layerObj == null))
                    {
                        MessageBox.Show(this, "Stream Layer cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }


                // DEM Layer
                if ((DemIsNeed & (chkDA.Enabled | chkDS.Enabled)))
                {
                    // The DEM must exist as a raster layer in the map, not as a feature layer.
                    // Either DEM checkbox being enabled triggers this check.
                    layerObj = SitingToolUtilities.GetInputRasterLayer(Settings.DEMdata, map);
                    if ((layerObj == null))
                    {
                        MessageBox.Show(this, "DEM Layer cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }

                // Soil Layer
                if ((SoilisNeed & chkHG.Enabled))
                {
                    // Soil needs both the polygon layer and the soil attribute table. Either one
                    // missing fails the check with its own message.
                    layerObj = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Soildata, map);
                    if ((layerObj == null))
                    {
                        MessageBox.Show(this, "Soil Layer cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    // Soil Table
                    tableObj = SitingToolUtilities.GetInputTable(Settings.SoilTable, map);
                    if ((tableObj == null))
                    {
                        MessageBox.Show(this, "Soil Table cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }

                // Raster Layer
                if ((RasterIsNeed & chkIMP.Enabled))
                {
                    // Searched as a raster layer under the Imperviousdata setting.
                    layerObj = SitingToolUtilities.GetInputRasterLayer(Settings.Imperviousdata, map);
                    if ((layerObj == null))
                    {
                        MessageBox.Show(this, "Impervious Layer cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }


                // Landuse Layer
                if ((LanduseIsNeed & chkBB.Enabled))
                {
                    // Vector land use is checked here, separately from the raster land-use input
                    // handled further down.
                    layerObj = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landusedata, map);
                    if ((layerObj == null))
                    {
                        MessageBox.Show(this, "Landuse Layer cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }

                // Water Table Layer
                if ((WTisNeed & chkWT.Enabled))
                {
                    // The water-table layer is looked up under the WTdata setting.
                    layerObj = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.WTdata, map);
                    if ((layerObj == null))
                    {
                        MessageBox.Show(this, "Water Table Layer cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }

                // Landowner Layer
                if ((LandownerIsNeed & chkLO.Enabled))
                {
                    // The land-ownership layer is looked up under the Landownerdata setting.
                    layerObj = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Landownerdata, map);
                    if ((layerObj == null))
                    {
                        MessageBox.Show(this, "Land ownership Layer cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }

                // raster Land Use Layer
                if ((RasterLanduseIsNeed & chkRLU.Enabled))
                {
                    // Raster land use needs both the raster layer and its lookup table, in the
                    // same way soil needs its table.
                    layerObj = SitingToolUtilities.GetInputRasterLayer(Settings.RasterLanduseData, map);
                    if ((layerObj == null))
                    {
                        MessageBox.Show(this, "Raster land use Layer cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }

                    // Land landuse Table
                    tableObj = SitingToolUtilities.GetInputTable(Settings.RasterLanduseTable, map);
                    if ((tableObj == null))
                    {
                        MessageBox.Show(this, "Raster land use Table cannot be found.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception during lookup counts as unavailable data. The user sees the
                // message, it is logged, and false is returned.
                MessageBox.Show("Error at CheckData_Availability: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at CheckData_Availability: " + ex.Message);
                return false;
            }
            finally
            {
                // The finally block runs on every return path, including the early false returns.
                // It releases the COM reference held in each variable at that moment through
                // ComReleaser.ReleaseCOMObject.
                if ((tableObj != null))
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(tableObj);
                if ((layerObj != null))
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(layerObj);
            }

            // Reached only after all checks pass.
            return true;
        }
    }
}
