using System;
using System.Linq;
using System.Windows.Forms;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Framework;
using System.IO; // dll file 
using System.Reflection; // dll reflection
using BMPSitingTool.Classes;
using BMPSitingTool.Common;
using System.Xml.Serialization;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.Geometry;

using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.ConversionTools;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.SpatialAnalystTools;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.GeoDatabaseUI;
using ESRI.ArcGIS.esriSystem;
using BMPSitingTool.Utilities;


namespace BMPSitingTool.Forms
{
    public partial class FrmBMPSitingCriteria : Form
    {
        /// <summary>
        /// Exports the selected features of pFLayer to a shapefile in the working folder,
        /// optionally dissolving them, and returns the new feature class. Errors are shown and
        /// logged rather than thrown.
        /// </summary>
        private IFeatureClass Get_ExportedShapefile(IFeatureLayer pFLayer, string strExportName, bool pDissolve)
        {
                IFeatureClass pReturn = null;

                IMxDocument pDoc = (IMxDocument)m_application.Document;
                IMap pMap = pDoc.FocusMap;

                IFeatureClass pFeatureClass = pFLayer.FeatureClass;
                IDataset pInDS = (IDataset)pFeatureClass;
                IFeatureClassName pInFCName = (IFeatureClassName)pInDS.FullName;
 
                IDatasetName pInDSName = null;

                IFeatureSelection pFSelection = (IFeatureSelection)pFLayer;
                ISelectionSet pSelectionSet = pFSelection.SelectionSet;

                IFeatureClassName pOutFeatureClassName = new FeatureClassName() as IFeatureClassName;
                IDatasetName pOutFeatureClassDatasetName = pOutFeatureClassName as IDatasetName;
                IWorkspaceName pWSName = new WorkspaceName() as IWorkspaceName;

                IExportOperation pExportOp = null;
                IFeatureLayer pSourceLayer = null;

                IFeatureClass pPrjShapeFeatureClass = null;

                IDataset pDataset = null;


                pWSName.PathName = _settings.WorkingfolderParent;

                pWSName.WorkspaceFactoryProgID = "esriDataSourcesFile.shapefileworkspacefactory.1";
                pOutFeatureClassDatasetName.WorkspaceName = pWSName;



                // If a shapefile with this name already exists in the working folder, export under
                // the next free name instead, so existing data is not overwritten.
                pPrjShapeFeatureClass = SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strExportName);
                if (pPrjShapeFeatureClass != null)
                {
                    strExportName = Get_Available_name(strExportName);
                }

                pOutFeatureClassName.FeatureType = esriFeatureType.esriFTSimple;
                pOutFeatureClassName.ShapeType = esriGeometryType.esriGeometryAny;
                pOutFeatureClassName.ShapeFieldName = "Shape";
                pOutFeatureClassDatasetName.Name = strExportName;

               
                // A failed export is reported here, and the method then goes on to the dissolve
                // and open steps.
                try
                {
                    pExportOp = new ExportOperation() as IExportOperation;

                    pInDSName = (IDatasetName)pInFCName;

                    // Passes the layer's selection set, so only the selected features are
                    // exported; the null query filter adds no further restriction.
                    pExportOp.ExportFeatureClass(pInDSName, null, pSelectionSet, null, (IFeatureClassName)pOutFeatureClassName, 0);


                }

                catch (Exception ex)
                {
                    MessageBox.Show(this, "Error at Get_ExportedShapefile: in exporting " + pInDS.Name + ", saving as " + strExportName + ". " + ex.Message,
                   Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);


                    Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Get_ExportedShapefile: in exporting " + pInDS.Name + ", saving as " + strExportName + ". " + ex.Message);



                }

                try
                {
                    if (pDissolve)
                    {
                        Geoprocessor gp = new Geoprocessor();

                        ESRI.ArcGIS.DataManagementTools.Dissolve pDis = new ESRI.ArcGIS.DataManagementTools.Dissolve();


                        // Dissolve writes a second shapefile whose name carries the appCount and
                        // createdSoilCount suffix. It cannot write straight over its own input.
                        pDis.in_features = _settings.WorkingfolderParent + "\\" + strExportName + Resource.ShapeFileExt;
                        pDis.out_feature_class = _settings.WorkingfolderParent + "\\" + strExportName + Resource.Dis + "_" + Convert.ToString(SitingToolGlobal.appCount) + "_" + Convert.ToString(SitingToolGlobal.createdSoilCount) + Resource.ShapeFileExt;
                        pDis.multi_part = Resource.multiPART;
                        gp.Execute(pDis, null);

                        // The undissolved export must be deleted before the rename, because Rename
                        // needs strExportName to be free.
                        pDataset =(IDataset) SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strExportName);
                        if (pDataset.CanDelete())
                            pDataset.Delete();

                        // Renames the dissolved output to the name the caller expects, so the open
                        // at the end returns the dissolved data.
                        pDataset = (IDataset)SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strExportName + Resource.Dis+"_"+ SitingToolGlobal.appCount + "_" + SitingToolGlobal.createdSoilCount);
                        if (pDataset.CanRename())
                            pDataset.Rename(strExportName);

                         // Removes any map layer still named after the suffixed dissolve output,
                         // so the map does not keep a layer for a name that no longer exists.
                         pSourceLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strExportName + Resource.Dis + "_" + SitingToolGlobal.appCount + "_" + SitingToolGlobal.createdSoilCount , pMap);

                        if (pSourceLayer != null)
                            pMap.DeleteLayer(pSourceLayer);

                    }

                    // The result is reopened by name from the working folder, so it reflects any
                    // dissolve and rename done above.
                    pReturn = SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strExportName);



                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Error at Get_ExportedShapefile: when using " + strExportName + ". " + ex.Message,
                   Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);


                    Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Get_ExportedShapefile: when using " + strExportName + ". " + ex.Message);

                }
                finally
                {
                    if (pExportOp != null)
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pExportOp);

                    if (pFeatureClass != null)
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pFeatureClass);

                    if (pPrjShapeFeatureClass != null)
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pPrjShapeFeatureClass);

                    if (pOutFeatureClassName != null)
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pOutFeatureClassName);

                    if (pInDSName != null)
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pInDSName);

                    if (pInFCName != null)
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pInFCName);

                    if (pSourceLayer != null)
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pSourceLayer);

                    if (pOutFeatureClassDatasetName != null)
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pOutFeatureClassDatasetName);

                    if (pWSName != null)
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pWSName);


                }

                return pReturn;
        }

        /// <summary>
        /// Copies a shapefile in the working folder under a new name, removes the features matching
        /// whereClause, optionally dissolves, and returns the result. Errors are shown and logged
        /// rather than thrown.
        /// </summary>
        private IFeatureClass Get_CopySelectedShapefile(string strSourceName,string strExportName,string whereClause,bool pDissolve)
        {
                IFeatureClass pReturn = null;

                IMxDocument pDoc = (IMxDocument)m_application.Document;
                IMap pMap = pDoc.FocusMap;

                IFeatureLayer pSourceLayer = null;
                IDataset pDataset=null;
   
                try
                {

                    Geoprocessor gp = new Geoprocessor();

                    //Set the overwrite output option to true.
                    gp.OverwriteOutput = true;

                    gp.SetEnvironmentValue("workspace", Settings.WorkingfolderParent);

                    ESRI.ArcGIS.DataManagementTools.Copy pCopy = new ESRI.ArcGIS.DataManagementTools.Copy();

                    pCopy.in_data = Settings.WorkingfolderParent + "\\" + strSourceName + Resource.ShapeFileExt;
                    pCopy.out_data = Settings.WorkingfolderParent + "\\" + strExportName;                                        



                    gp.Execute(pCopy, null);

                    //Make Feature Layer
                    ESRI.ArcGIS.DataManagementTools.MakeFeatureLayer pMakeFeLayer = new ESRI.ArcGIS.DataManagementTools.MakeFeatureLayer();
                    pMakeFeLayer.in_features = Settings.WorkingfolderParent + "\\" + strExportName + Resource.ShapeFileExt;
                    pMakeFeLayer.out_layer = Resource.TempLayer; ;
                    gp.Execute(pMakeFeLayer, null);                     


                    ESRI.ArcGIS.DataManagementTools.SelectLayerByAttribute pSelLByAttribute = new ESRI.ArcGIS.DataManagementTools.SelectLayerByAttribute();

                    pSelLByAttribute.in_layer_or_view = Resource.TempLayer;
                    pSelLByAttribute.out_layer_or_view = strExportName;

                    pSelLByAttribute.where_clause = whereClause;

                    gp.Execute(pSelLByAttribute, null);


                    // Deletes the features picked by the where clause from the copied shapefile,
                    // so the result keeps only the features that do not match whereClause. The
                    // order matters: copy, layer, select, then delete.
                    ESRI.ArcGIS.DataManagementTools.DeleteFeatures pTemplate = new ESRI.ArcGIS.DataManagementTools.DeleteFeatures();
                    pTemplate.in_features = Resource.TempLayer;
                    gp.Execute(pTemplate, null);


                    if (pDissolve)
                    {

       
                        ESRI.ArcGIS.DataManagementTools.Dissolve pDis = new ESRI.ArcGIS.DataManagementTools.Dissolve();

                        // Uses the same suffixed-name, delete, then rename sequence as
                        // Get_ExportedShapefile.
                        pDis.in_features = _settings.WorkingfolderParent + "\\" + strExportName + Resource.ShapeFileExt;
                        pDis.out_feature_class = _settings.WorkingfolderParent + "\\" + strExportName + Resource.Dis + "_" + Convert.ToString(SitingToolGlobal.appCount) + "_" + Convert.ToString(SitingToolGlobal.createdSoilCount) + Resource.ShapeFileExt;
                        pDis.multi_part = Resource.multiPART;
                        gp.Execute(pDis, null);

                        pDataset =(IDataset) SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strExportName);
                        if (pDataset.CanDelete())
                            pDataset.Delete();

                        pDataset = (IDataset)SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strExportName + Resource.Dis+"_"+ SitingToolGlobal.appCount + "_" + SitingToolGlobal.createdSoilCount);
                        if (pDataset.CanRename())
                            pDataset.Rename(strExportName);

                         pSourceLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strExportName + Resource.Dis + "_" + SitingToolGlobal.appCount + "_" + SitingToolGlobal.createdSoilCount , pMap);

                        if (pSourceLayer != null)
                            pMap.DeleteLayer(pSourceLayer);

                    }

                    pReturn = SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strExportName);


                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "Error at Get_CopySelectedShapefile: when exporting " + strExportName + ". " + ex.Message,
                   Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);


                    Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Get_CopySelectedShapefile: when exporting " + strExportName + ". " + ex.Message);

                }
                finally
                {

                }
                return pReturn;
        }

        /// <summary>
        /// Returns strName if no feature class of that name exists in the working folder; otherwise
        /// appends "_1", "_2" and so on. Example: with "sites" and "sites_1" present, the result is
        /// "sites_2". Returns null after an error.
        /// </summary>
        private string Get_Available_name(string strName)
        {
            string strReturn = null;
            int itemplusone = 0;


            string temp = strName;
            int i = 0;
            try
            {


                IWorkspaceFactory workspaceFactory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactory() as IWorkspaceFactory;
                IPropertySet propertySet = null;

                // Load the specified workspace property set.
                propertySet = new PropertySetClass();
                propertySet.SetProperty("DATABASE", _settings.WorkingfolderParent);

                IFeatureWorkspace pShapefileWS;
                pShapefileWS = workspaceFactory.Open(propertySet, 0) as IFeatureWorkspace;

                IWorkspace2 pws2 = pShapefileWS as IWorkspace2;


                // Each attempt builds from the original name, so suffixes never stack, e.g.
                // "sites_1_2".
                while (pws2.get_NameExists(esriDatasetType.esriDTFeatureClass, temp))
                {
                    i++;

                    itemplusone = i;
                    temp = strName + "_" + itemplusone;
                }

                strReturn = temp;
            }

            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at Get_Available_name: " + ex.Message,
                                   Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Get_Available_name: " + ex.Message);

            }


            return strReturn;
        }
        /// <summary>
        /// Refreshes the slope and flow datasets in the working folder from the raster folder. A
        /// cached dataset that cannot be opened is skipped.
        /// </summary>
        private void Copy_from_Cache()
        {

            IFeatureClass pSlRaster = null, pFlRaster = null;


            IDataset pDataset = null;

            try
            {
                //Source Model files
                pSlRaster = (IFeatureClass)SitingToolUtilities.OpenShapeFile(_settings.Rasterfolder, Resource.SLOPERas);
                pFlRaster = (IFeatureClass)SitingToolUtilities.OpenShapeFile(_settings.Rasterfolder, Resource.FLOWRas);

                // try Delete first
         
                    RasterUtilities.Delete_Dataset_ST(_settings.WorkingfolderParent, Resource.SLOPERas);

                    RasterUtilities.Delete_Dataset_ST(_settings.WorkingfolderParent, Resource.FLOWRas);

                 IWorkspace pWorkspace = SitingToolUtilities.GetWorkspace(_settings.WorkingfolderParent);

                if (pSlRaster != null)
                {
                    pDataset = (IDataset)pSlRaster;

                    // CanCopy is checked first, so a dataset that refuses copying is silently left
                    // out.
                    if (pDataset.CanCopy() == true)
                    {
                        pDataset.Copy(Resource.SLOPERas , pWorkspace);
                    }


                }

                if (pFlRaster != null)
                {
                    pDataset = (IDataset)pFlRaster;

                    if (pDataset.CanCopy() == true)
                    {
                        pDataset.Copy(Resource.FLOWRas , pWorkspace);
                    }


                }

            }





            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at Copy_from_Cache: " + ex.Message,
                                 Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Copy_from_Cache: " + ex.Message);

            }
            finally
            {
                if (pSlRaster != null)
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pSlRaster);

                if (pFlRaster != null)
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pFlRaster);

                if (pDataset != null)
                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(pDataset);



            }

        }


        /// <summary>
        /// Exports every row of pTable into a table named pTableName in the folder of pWkspace. The
        /// null filter and selection mean no rows are left out.
        /// </summary>
        private void Copy_Table_Data(ITable pTable, string pTableName, IWorkspace pWkspace)
        {
        
            IDataset pDataset = (IDataset)pTable;
            
            
            ITableName pInName = (ITableName)pDataset.FullName;
            IDatasetName pInDSName = (IDatasetName)pInName;

            //Create output dataset name object.
            ITableName pOutName = (ITableName)new TableName();
            IDatasetName pOutDSName = (IDatasetName)pOutName;
            pOutDSName.Name = pTableName;

            try
            {

                IWorkspaceName pWsName = (IWorkspaceName)new WorkspaceName();

                //Set folder path and dataset name in workspace name.
                pWsName.PathName = pWkspace.PathName;
                pWsName.WorkspaceFactoryProgID = "esriCore.shapefileworkspacefactory.1";

                //Set workspace name property for output dataset.
                pOutDSName.WorkspaceName = pWsName;



                IExportOperation pExportOp = new ExportOperation() as IExportOperation;

                pExportOp.ExportTable(pInDSName, null, null, pOutDSName, 0);



            }

            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at Copy_Table_Data: " + ex.Message,
                 Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Copy_Table_Data: " + ex.Message);


            }




        }


        /// <summary>
        /// Parses a distance expression, "&gt;d", "&lt;d" or "a-b", scales it by the map-unit
        /// factor, and passes both bounds to CreateSingleBufferFeature.
        /// </summary>
        private void PrepareBufferFeature(string strExp,string strWorkspace,string InFlayerName)
        {
             int iDistanceValue = 0, iSecondDistanceValue = 0;
             double dfactor = 0;

            IMxDocument pDoc = (IMxDocument)m_application.Document;
            IMap pMap = pDoc.FocusMap;

            dfactor = Get_Scale_Factor(pMap.MapUnits);

            if (strExp.Contains('>'))
            {

                // Takes everything after '>' as a lower bound in map units, e.g. ">50" with a
                // factor of 2 gives 100. Convert.ToInt16 rounds to the nearest whole number,
                // banker's style, and throws OverflowException above 32767. A non-numeric tail
                // throws FormatException, which this method does not catch.
                iDistanceValue = Convert.ToInt16(Convert.ToDouble(strExp.Substring(strExp.IndexOf('>') + 1)) * dfactor);
               
                // -1 marks the side of the range that has no limit.
                iSecondDistanceValue = -1;

            }

            if (strExp.Contains('<'))
            {

                // Takes everything after '<' as an upper bound, e.g. "<50" with a factor of 2
                // gives a second distance of 100 and a first distance of -1.
                iSecondDistanceValue = Convert.ToInt16(Convert.ToDouble(strExp.Substring(strExp.IndexOf('<') + 1)) * dfactor);
                
                iDistanceValue = -1;
            }

            // This branch is checked last, so any expression with a '-' ends up with both bounds
            // from this branch, whatever the earlier branches set. Example: "20-50" with a factor
            // of 2 gives 40 and 100.
            if (strExp.Contains('-'))
            {

                iDistanceValue = Convert.ToInt16(Convert.ToDouble(strExp.Substring(0, strExp.IndexOf('-'))) * dfactor);
                
                iSecondDistanceValue = Convert.ToInt16(Convert.ToDouble(strExp.Substring(strExp.IndexOf('-') + 1)) * dfactor);
            }
            // An expression with none of '>', '<' or '-' reaches here with both distances still 0.
            CreateSingleBufferFeature(iDistanceValue, iSecondDistanceValue, strWorkspace, InFlayerName);

        }

    }

  
}
