/*
 * Builds the per-criterion filter layers for siting one BMP: streams, groundwater depth, vector
 * land use, landowner, hydrologic soil group and raster land use. Each Generate method copies or
 * opens a source dataset in the working folder, selects the features that meet the BMP's
 * criterion, exports the selection to a shapefile named with the strResult prefix and adds a layer
 * for it to the focus map. The stream and most land use results are then buffered by
 * PrepareBufferFeature and looked up again by a name built from SitingToolGlobal.createdSoilCount
 * and appCount, so those counters must not change between the buffer step and the lookup.
 * Get_Soil_Groups turns a soil group range into the list of values used in the soil query. Missing
 * data and empty selections give null, and caught errors are shown in a message box and logged
 * rather than rethrown.
 */
#region Using Directives
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataManagementTools;
using BMPSitingTool.Utilities;
using BMPSitingTool.Forms;
using BMPSitingTool.Common;
using BMPSitingTool.Classes;
#endregion
namespace BMPSitingTool.Forms
{
    public partial class FrmBMPSitingCriteria : Form
    {        
        /// <summary>
        /// Copies the stream data into the working folder, passes oBMP.DC_SB to
        /// PrepareBufferFeature, and returns the buffered layer found in the map, or null if the
        /// copy fails or an error is caught.
        /// </summary>
        private IFeatureLayer GenerateStreamLayer(BMPobj oBMP)
        {
            IMxDocument pMxDoc = (IMxDocument)m_application.Document;
            IMap pMap = pMxDoc.FocusMap;

            IFeatureLayer pFeatureLayer = null;
            try
            {
                //Copy streams data to working folder
                if (!Copy_FeatureData_toWorkfolder(Settings.Streamdata))                
                {
                    MessageBox.Show(this, "The Stream layer could not be found.",
                        Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return null;
                }

                // The buffer works on the copy in WorkingfolderParent, so it has to run after the
                // copy step above.
                PrepareBufferFeature(oBMP.DC_SB, Settings.WorkingfolderParent, Settings.Streamdata);
                // The name must match the one the buffer step produced, e.g. Streamdata "Streams"
                // with createdSoilCount 2 and appCount 1 gives "Streams" + Buf + "2_1".
                pFeatureLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Settings.Streamdata + Resource.Buf +
                  Convert.ToString(SitingToolGlobal.createdSoilCount) + "_" +
                  Convert.ToString(SitingToolGlobal.appCount), pMap);                
            }
            catch (Exception ex)
            {
                // pFeatureLayer is assigned only by the last statement of the try block, so any
                // caught error leaves it null.
                MessageBox.Show(this, "Error at GenerateStreamLayer: " + ex.Message,
                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateStreamLayer: " + ex.Message);
            }
            return pFeatureLayer;
        }
        /// <summary>
        /// Selects groundwater depth features that meet the BMP's DC_WT condition, exports them as
        /// "WT_Filter" and returns a new map layer over the export, or null when nothing matches.
        /// </summary>
        private IFeatureLayer GenerateWTLayer(BMPobj oBMP)
        {
            IMxDocument pMxDoc = (IMxDocument)m_application.Document;
            IMap pMap = pMxDoc.FocusMap;

            IFeatureLayer pFeatureLayer = null;
            IFeatureLayer pIFeatureInputLayer = null;

            IFeatureClass pFeatClassWT = null;

            try
            {
                if (!Copy_FeatureData_toWorkfolder(Settings.WTdata))
                {
                    MessageBox.Show(this, "The Groundwater depth layer could not be found.",
                        Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return null;
                }
                pIFeatureInputLayer = SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent, Settings.WTdata);

                IQueryFilter pQueryFilterWT = new QueryFilter();
                // DC_WT is appended straight after the field name, so it must carry its own
                // operator and value, e.g. "> 4" gives "GWdep_ft > 4".
                pQueryFilterWT.WhereClause = "GWdep_ft " + oBMP.DC_WT;
                IFeatureSelection pFeatureSelectionWT = (IFeatureSelection)pIFeatureInputLayer;
                // esriSelectionResultAdd adds to whatever selection the layer already holds
                // instead of replacing it.
                pFeatureSelectionWT.SelectFeatures(pQueryFilterWT, esriSelectionResultEnum.esriSelectionResultAdd, false);
                ISelectionSet pISelectionSetWT = pFeatureSelectionWT.SelectionSet;
                if (pISelectionSetWT.Count > 0)
                {
                    // The exported class is used only when the selection is non-empty, because an
                    // empty export would leave the caller with a layer that has no features.
                    pFeatClassWT = Get_ExportedShapefile(pIFeatureInputLayer, strResult + "WT_Filter", true);
                    // Clearing the map selection after the export stops these selected features
                    // from carrying into the next criterion's selection.
                    pMap.ClearSelection();
                    pFeatureLayer = new FeatureLayer();
                    pFeatureLayer.FeatureClass = pFeatClassWT;
                    pFeatureLayer.Visible = true;
                    // The layer takes the export's alias name, so it can be found in the map later
                    // by that name.
                    pFeatureLayer.Name = pFeatClassWT.AliasName;
                    pMap.AddLayer(pFeatureLayer);
                }
                else
                {
                    Logger.WriteToLog(SitingToolBar.LOGFILE, "No features satisfy watertable depth criteria for " + oBMP.BMPName + ".");
                    // An empty result is only logged, not shown, so a run over several BMPs is not
                    // stopped by a message box.
                    pFeatureLayer = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at GenerateWTLayer: " + ex.Message,
                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateWTLayer: " + ex.Message);
            }
            finally {
                if (pIFeatureInputLayer != null)
                {
                    // Only the working-folder input layer is released; the returned layer wraps
                    // the exported feature class and stays in the map.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pIFeatureInputLayer);
                }
            }
            return pFeatureLayer;
        }
        /// <summary>
        /// Selects building polygons, or roadway and parking polygons for Porous Pavement, exports
        /// them to BB_Filter and adds them to the map. Green roof and porous pavement get that
        /// layer back as is; other BMPs get it buffered by DC_BB.
        /// </summary>
        private IFeatureLayer GenerateLanduseLayer(BMPobj oBMP)
        {
            IMxDocument pMxDoc = (IMxDocument)m_application.Document;
            IMap pMap = pMxDoc.FocusMap;
            //Copy land use data to working folder
            IFeatureLayer pIFeatLay = null;
            IFeatureLayer pIFeatureInputLayer = null;
            IFeatureClass pFeatClassLU = null;


            try
            {
                // A failed copy returns null without a message, unlike the stream and groundwater
                // methods.
                if (!Copy_FeatureData_toWorkfolder(Settings.Landusedata))
                   return null;

                pIFeatureInputLayer = SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent, Settings.Landusedata);
                if (pIFeatureInputLayer == null)
                {
                    MessageBox.Show(this, "The Land use layer could not be found.",
                        Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return null;
                }

                /*create selection set - selecting only those features that are 'Building' type or street type */
                IQueryFilter pQueryFilter = new QueryFilter();
                // This comparison is exact and case-sensitive, while the later green roof check
                // uppercases the name first.
                if (oBMP.BMPName == "Porous Pavement")                
                {
                    // The LIKE patterns match any description that contains the word anywhere,
                    // such as "Main Roadway".
                    pQueryFilter.WhereClause = "LU_DESC Like '%Roadway%' or LU_DESC Like '%Parking%' or LU_DESC Like '%Roadways%'";
                }
                else
                {
                    // Other BMPs match only descriptions that are exactly "Buildings" or
                    // "Building".
                    pQueryFilter.WhereClause = "LU_DESC = 'Buildings' or LU_DESC = 'Building'";
                }
               
                IFeatureSelection pFeatureSelection = (IFeatureSelection)pIFeatureInputLayer;
                pFeatureSelection.SelectFeatures(pQueryFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
                ISelectionSet pISelectionSet = pFeatureSelection.SelectionSet;
                if (pISelectionSet.Count > 0)
                {
                    // A DC_BB_State other than "1" exports with the flag true and "1" exports with
                    // false; both write to the same BB_Filter name.
                    if (oBMP.DC_BB_State != "1" & pIFeatureInputLayer != null)//Limiting spatial analsyis to boundary contraints.
                    {
                        pFeatClassLU = Get_ExportedShapefile(pIFeatureInputLayer, strResult + Resource.BB_Filter, true);
                    }
                    else
                    {
                        pFeatClassLU = Get_ExportedShapefile(pIFeatureInputLayer, strResult + Resource.BB_Filter, false);
                    }
                    // Clears the map selection so the land use selection does not carry into later
                    // steps.
                    pMap.ClearSelection();
                    pIFeatLay = new FeatureLayer();
                    pIFeatLay.FeatureClass = pFeatClassLU;
                    pIFeatLay.Visible = true;
                    pIFeatLay.Name = pFeatClassLU.AliasName;
                    pMap.AddLayer(pIFeatLay);
                }
                else
                {
                    // Reuses pIFeatureInputLayer, so the land use input layer is released first
                    // and the finally block releases the "BB_Area" layer found here.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pIFeatureInputLayer);
                    pIFeatureInputLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strResult + "BB_Area", pMap);
                    if (pIFeatureInputLayer != null) pMap.DeleteLayer(pIFeatureInputLayer);
                    // The method returns before any buffering, and the finally block still
                    // releases the BB_Area layer held in pIFeatureInputLayer.
                    Logger.WriteToLog(SitingToolBar.LOGFILE, "No features satisfy land use vector data criteria for " + oBMP.BMPName + ".");
                    return null;
                }

                //Changed to this because features need to be buffered, but buffering for green roof and porous pavement would net 0 results
                if(oBMP.BMPName.ToUpper() == ("GREEN ROOF") || oBMP.BMPName.ToUpper() == ("POROUS PAVEMENT"))
                {
                    // The comparison uses ToUpper, so any casing of these two names skips the
                    // buffer.
                    return pIFeatLay;
                }
                // Relies on the FeatureLayer also implementing IDataset: the unbuffered layer
                // supplies the workspace path and browse name for the buffer step.
                IDataset pDataset = (IDataset)pIFeatLay;
                
                // The buffer input is the exported shapefile: its workspace folder and browse
                // name, not the original land use data.
                PrepareBufferFeature(oBMP.DC_BB, pDataset.Workspace.PathName, pDataset.BrowseName);
                
                // The lookup name starts from the export's alias, e.g. "LU" with counters 3 and 1
                // becomes "LU" + Buf + "3_1", which must match what PrepareBufferFeature wrote.
                pIFeatLay = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(pIFeatLay.Name + Resource.Buf +
                    Convert.ToString(SitingToolGlobal.createdSoilCount) + "_" +
                    Convert.ToString(SitingToolGlobal.appCount), pMap);
                
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at GenerateLanduseLayer: " + ex.Message,
                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);                
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateLanduseLayer: " + ex.Message);
            }
            finally
            { 
                // On the no-match path this variable holds the BB_Area layer found there, or null,
                // not the land use input.
                if (pIFeatureInputLayer != null) 
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pIFeatureInputLayer);
                }
            }
            return pIFeatLay;
        }
        /// <summary>
        /// Selects the landowner features whose Ownership equals the item chosen in cmbDC_LO,
        /// exports them to LO_Filter and adds a layer for them to the map, or returns null when
        /// data is missing or nothing matches.
        /// </summary>
        private IFeatureLayer GenerateLandownerLayer(BMPobj oBMP)
        {
            IMxDocument pMxDoc = (IMxDocument)m_application.Document;
            IMap pMap = pMxDoc.FocusMap;

            IFeatureLayer pIFeatureLayer = null;
            IFeatureLayer pIFeatureInputLayer = null;

            IFeatureClass pFeatureLandownerClass = null;
            try
            {
                //Copy landowner data to working folder
                               
                if (!Copy_FeatureData_toWorkfolder(Settings.Landownerdata))
                    return null;

                pIFeatureInputLayer = SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent, Settings.Landownerdata);
                if (pIFeatureInputLayer==null)
                {
                    MessageBox.Show(this, "The Landowner layer could not be found.",
                        Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return null;
                }

                //create selection set - selecting only those features that are land ownerships for the subwatershed
                IQueryFilter pQueryFilterLO = new QueryFilter();
                // DC_LO is an index into the combo box items, e.g. "2" picks the third item. A
                // value that is not a number, or is out of range, throws and is caught below.
                string strLandowner = cmbDC_LO.Items[Convert.ToInt16(oBMP.DC_LO)].ToString();
                
                // Single quotes are doubled so that an owner such as City's becomes 'City''s' and
                // stays a valid SQL literal.
                pQueryFilterLO.WhereClause = "Ownership = '" + strLandowner.Replace("'", "''") + "'";
                IFeatureSelection pFeatureSelectionLO = (IFeatureSelection)pIFeatureInputLayer;
                // esriSelectionResultNew replaces any earlier selection on the layer, so only this
                // owner's features are exported.
                pFeatureSelectionLO.SelectFeatures(pQueryFilterLO, esriSelectionResultEnum.esriSelectionResultNew, false);
                ISelectionSet pISelectionSetLO = pFeatureSelectionLO.SelectionSet;
                
                if (pISelectionSetLO.Count > 0)
                {
                    // This export passes false, the same flag as the land use export when
                    // DC_BB_State is "1".
                    pFeatureLandownerClass = Get_ExportedShapefile(pIFeatureInputLayer, strResult + Resource.LO_Filter, false);
                    pMap.ClearSelection();
                    pIFeatureLayer = new FeatureLayer();
                    pIFeatureLayer.FeatureClass = pFeatureLandownerClass;
                    pIFeatureLayer.Visible = true;
                    pIFeatureLayer.Name = pFeatureLandownerClass.AliasName;
                    pMap.AddLayer(pIFeatureLayer);
                }
                else
                {
                    Logger.WriteToLog(SitingToolBar.LOGFILE, "No features satisfy land ownership criteria for " + oBMP.BMPName + ".");
                    pIFeatureLayer = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at GenerateLandownerLayer: " + ex.Message,
                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateLandownerLayer: " + ex.Message);
            }
            finally
            {
                if (pIFeatureInputLayer != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pIFeatureInputLayer);
                }
            }
            return pIFeatureLayer;
        }
        //Get soil groups
        private ArrayList Get_Soil_Groups(string strSoilRange, string strDelim)
        {
            // Splits the range on '-', collects the letters from start to end in A–Z order, then
            // appends every pair of those letters, each letter paired with itself and with the
            // letters after it. For "B-D" it returns B, C, D, B/B, B/C, B/D, C/C, C/D.
            ArrayList sList = null;
            try
            {
                ArrayList aList = new ArrayList();
                aList.Add("A");
                aList.Add("B");
                aList.Add("C");
                aList.Add("D");
                aList.Add("E");
                aList.Add("F");
                aList.Add("G");
                aList.Add("H");
                aList.Add("I");
                aList.Add("J");
                aList.Add("K");
                aList.Add("L");
                aList.Add("M");
                aList.Add("N");
                aList.Add("O");
                aList.Add("P");
                aList.Add("Q");
                aList.Add("R");
                aList.Add("S");
                aList.Add("T");
                aList.Add("U");
                aList.Add("V");
                aList.Add("W");
                aList.Add("X");
                aList.Add("Y");
                aList.Add("Z");

                bool bInRange = false;
                int i = 0;
                string str = "";
                string strStart = "";
                string strEnd = "";
                string[] strVals = null;
                sList = new ArrayList();
                // A range with no '-' makes strVals[1] throw; the error is caught and the empty
                // sList created just above is returned.
                strVals = strSoilRange.Split('-');
                strStart = strVals[0];
                strEnd = strVals[1];
                str = "";
                for (i = 0; i <= aList.Count - 1; i++)
                {
                    str = (aList[i]).ToString();
                    // A start letter that is not in A–Z adds nothing. An end letter before the
                    // start, as in "D-B", never stops the collection, so D through Z are added.
                    if (str == strStart) bInRange = true;
                    if (bInRange == true) sList.Add(aList[i]);
                    // An empty end, as in "C-", stops the collection right after the start letter,
                    // so only "C" is added.
                    if (str == strEnd | (string.IsNullOrEmpty(strEnd))) bInRange = false;
                }

                // The single letters are copied into oList so the pairing loop can read from them
                // while sList grows.
                ArrayList oList = null;
                oList = new ArrayList();
                for (i = 0; i <= sList.Count - 1; i++)
                {
                    oList.Add(sList[i]);
                }
                // Each pass pairs oList[0] with every remaining letter, itself included, and then
                // drops it. The loop ends once a single letter is left, so that letter gets only
                // the self pair added in the pass before.
                while (oList.Count > 1)
                {
                    for (i = 0; i <= oList.Count - 1; i++)
                    {
                        sList.Add(oList[0] + "/" + oList[i]);
                    }
                    oList.RemoveAt(0);
                }
            }
            catch (Exception ex)
            {
                // Any error is shown and logged, and whatever sList holds at that moment is
                // returned, which may be partial or null.
                MessageBox.Show(this, "Error at Get_Soil_Groups: " + ex.Message,
                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Get_Soil_Groups: " + ex.Message);
            }
            finally
            { }
            return sList;
        }
        /// <summary>
        /// Joins the soil table to the soil features, selects the rows whose HYDGRP is in the BMP's
        /// soil group range, exports them to Result_Filter, adds an HYDGRP_W weight column and
        /// returns the reopened layer.
        /// </summary>
        private IFeatureLayer GenerateHSGLayer(BMPobj oBMP)
        {
            IMxDocument pMxDoc = (IMxDocument)m_application.Document;
            IMap pMap = pMxDoc.FocusMap;

            string strSoilResultName = null;

            IFeatureLayer pFeatureLayer = null;
            IFeatureLayer pIFeatureInputLayer = null;
            
            string strSoilWhereClause;
            string strSoilGroup;
            ArrayList aSoilList;
            int i;
            IQueryFilter pQueryFilter;
            IFeatureSelection pFeatureSelection;
            ISelectionSet pISelectionSet;
            IFeatureClass pIFeatureClass;
            try
            {
                //Delete joined layer
                SitingToolUtilities.Delete_Dataset_ST(Settings.WorkingfolderParent,Settings.Soildata + "_Join");

                // The join matches MUKEY on both sides, and the name of the joined output comes
                // back through strSoilResultName.
                Copy_SoilFeatureData_toWorkfolder(Settings.Soildata, Settings.SoilTable, "MUKEY", "MUKEY", ref strSoilResultName);
                pIFeatureInputLayer = SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent, strSoilResultName);
                                
                if (pIFeatureInputLayer==null)
                {
                    MessageBox.Show(this, "The Soil layer could not be found.",
                        Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return null;
                }
                /* create selection set - selecting only those features that are part the HSG 
                 * Added range of soil groups in the initial run */
                strSoilWhereClause = "HYDGRP In (";
                strSoilGroup = oBMP.DC_HG;
                // A single group such as "C" becomes "C-C" so that Get_Soil_Groups gets a range;
                // it then yields C and C/C.
                if (strSoilGroup.Length == 1)
                {
                    strSoilGroup = strSoilGroup + "-" + strSoilGroup;
                }

                /* Get soil group values */
                aSoilList = Get_Soil_Groups(strSoilGroup, "-");

                // Builds the list as HYDGRP In ('C','C/C', and Generic_Trim is passed ',' to
                // remove the trailing comma before the closing parenthesis is added.
                for (i = 0; i <= aSoilList.Count - 1; i++)
                {
                    strSoilWhereClause = strSoilWhereClause + "'" + aSoilList[i] + "',";
                }
                strSoilWhereClause = SitingToolUtilities.Generic_Trim(strSoilWhereClause, ',') + ")";
                
                pQueryFilter = new QueryFilter();
                pQueryFilter.WhereClause = strSoilWhereClause;
                pFeatureSelection = (IFeatureSelection)pIFeatureInputLayer;
                pFeatureSelection.SelectFeatures(pQueryFilter, esriSelectionResultEnum.esriSelectionResultNew, false);
                pISelectionSet = pFeatureSelection.SelectionSet;
                // No matching soil polygons is only logged, and the method returns null.
                if (pISelectionSet.Count == 0)
                {
                    Logger.WriteToLog(SitingToolBar.LOGFILE, "No features satisfy HSG criteria for " + oBMP.BMPName + ".");
                    return null;                    
                }
                else
                {
                    // After the export the layer is reopened from the working folder by the
                    // export's alias name, rather than wrapping the class in a new FeatureLayer.
                    pIFeatureClass = Get_ExportedShapefile(pIFeatureInputLayer, strResult + "Result_Filter", false);
                    pMap.ClearSelection();
                    pFeatureLayer = SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent,
                        pIFeatureClass.AliasName);
                    // The weight column is added before the layer goes into the map, so the map
                    // layer already has HYDGRP_W.
                    addWeightCriteriaColumnDC_HG(pFeatureLayer, "HYDGRP", "HYDGRP_W", oBMP);
                    if (pFeatureLayer != null)
                    {
                        pMap.AddLayer(pFeatureLayer);
                        pFeatureLayer.Visible = true;                       
                        return pFeatureLayer;
                    }
                    else
                    {
                        return null;
                    }                    
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at GenerateHSGLayer: " + ex.Message,
                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateHSGLayer: " + ex.Message);
            }
            finally
            {
                // Releases the joined soil input layer on every exit path, early returns included.
                if (pIFeatureInputLayer != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pIFeatureInputLayer);
                }
            }
            return pFeatureLayer;
        }
        /// <summary>
        /// Reads the SUITABLE = 1 rows of the raster land use attribute table to get their LUCODE
        /// values, selects the polygons whose GRIDCODE is in that list, exports them to
        /// Landuse_Filter and adds them to the map.
        /// </summary>
        private IFeatureLayer GenerateRasterLanduseLayer(BMPobj oBMP)
        {
            IMxDocument pMxDoc = (IMxDocument)m_application.Document;
            IMap pMap = pMxDoc.FocusMap;

            IFeatureLayer pFeatureLayer = null;
            IFeatureLayer pIFeatureInputLayer = null;

            IQueryFilter pQueryFilter;
            ITable pRasterTable;
            ICursor pRasterCursor; 
            IRow pRasterRow;
            string strWhereClause;
            IFeatureSelection pFeatureSelection;
            ISelectionSet pISelectionSet; 
            IFeatureClass pIFeatureClass;
            try
            {
                // There is no copy step here, so RasterLanduseData must already be in the working
                // folder.
                pIFeatureInputLayer = SitingToolUtilities.GetFeatureLayer(Settings.WorkingfolderParent,
                    Settings.RasterLanduseData);
                if (pIFeatureInputLayer != null)
                {
                    //Build raster dataset from filtering based on where clause
                    pQueryFilter = new QueryFilter();
                    // The layer is cast to ITable so its attribute rows can be read with a cursor.
                    pRasterTable = (ITable)pIFeatureInputLayer;
                    pQueryFilter.WhereClause = "SUITABLE = 1";
                    // With recycling false, each NextRow call returns its own row object.
                    pRasterCursor = pRasterTable.Search(pQueryFilter, false);
                    pRasterRow = pRasterCursor.NextRow();
                    strWhereClause = "";

                    // Every row adds a leading comma and its LUCODE, e.g. codes 11 and 21 give
                    // ",11,21".
                    while (pRasterRow != null)
                    {
                        /*
                         * add row values to where clause values
                         * pRasterRow is list of data attributes w/ LUCODE etc.
                         */
                        strWhereClause = strWhereClause + "," + pRasterRow.get_Value(pRasterRow.Fields.FindField("LUCODE"));
                        pRasterRow = pRasterCursor.NextRow();
                    }
                    // The cursor is released once all rows have been read, before the selection
                    // step.
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterCursor);
                    
                    // An empty string means no row had SUITABLE = 1.
                    if (string.IsNullOrEmpty(strWhereClause))
                    {
                        Logger.WriteToLog(SitingToolBar.LOGFILE, "No features satisfy land use raster data criteria for " + oBMP.BMPName + ".");
                        return null;
                    }
                    else
                    {
                        // Removing the leading comma turns ",11,21" into "11,21". The values go in
                        // without quotes, e.g. "GRIDCODE In (11,21)".
                        strWhereClause = strWhereClause.Substring(1);
                        pQueryFilter.WhereClause = "GRIDCODE In (" + strWhereClause + ")";
                        pFeatureSelection = (IFeatureSelection)pIFeatureInputLayer;
                        // The filter object is reused with its new where clause, and the result is
                        // added to any existing selection.
                        pFeatureSelection.SelectFeatures(pQueryFilter, esriSelectionResultEnum.esriSelectionResultAdd, false);
                        pISelectionSet = pFeatureSelection.SelectionSet;
                        if (pISelectionSet.Count == 0)
                        {
                            Logger.WriteToLog(SitingToolBar.LOGFILE, "No features satisfy land use raster data criteria for " + oBMP.BMPName + ".");
                            return null;
                        }
                        else
                        {
                                    // This export passes true as its flag, as the groundwater
                                    // export does.
                                    pIFeatureClass = Get_ExportedShapefile(pIFeatureInputLayer,
                                strResult + "Landuse_Filter", true);
                            pMap.ClearSelection();
                            pFeatureLayer = new FeatureLayer();
                            pFeatureLayer.FeatureClass = pIFeatureClass;
                            pFeatureLayer.Visible = true;
                            pFeatureLayer.Name = pIFeatureClass.AliasName;
                            pMap.AddLayer(pFeatureLayer);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(this, "The Raster Land use layer could not be found.",
                        Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at GenerateRasterLanduseLayer: " + ex.Message,
                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GenerateRasterLanduseLayer: " + ex.Message);
            }
            finally
            {
                // Releases the input layer; the cursor was already released after the read loop.
                if (pIFeatureInputLayer != null)
                {
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pIFeatureInputLayer);
                }
            }            
            return pFeatureLayer;
        }
    }
}
