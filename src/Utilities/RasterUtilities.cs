/*
 * Turns rasters in a folder into polygon shapefiles, and builds the slope, filled DEM, flow
 * direction and flow accumulation rasters that feed that step. Before polygonizing,
 * ConvertRastertoFeature can threshold a raster with a map algebra con expression built from one
 * BMP's criteria. When the raster is slope and weighting is on, ParseCriteriaToExp builds that
 * expression. Calculate_Slope and Create_FlowDirectionandAccumulation write GRIDs named by
 * Resource.SLOPE and Resource.FLOW into settings.Rasterfolder, so they must run before those
 * rasters are converted. Create_Join joins a table to a layer and exports the result as a
 * shapefile in settings.WorkingfolderParent. Nearly every method catches its own errors, shows and
 * logs them, and returns null, false or nothing; Create_Join instead rethrows.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

//ArcGIS Geoprocessor References
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SpatialAnalyst;
using ESRI.ArcGIS.GeoAnalyst;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.GeoDatabaseDistributed;
using ESRI.ArcGIS.GeoDatabaseUI;
using ESRI.ArcGIS.DataSourcesRaster;

using BMPSitingTool.Classes;

//Non ArcGIS References
using BMPSitingTool.Common;

namespace BMPSitingTool.Utilities
{
    /// <summary>
    /// The class has no fields, so all shared state is the content of settings.Rasterfolder,
    /// settings.WorkingfolderParent and the workspace folder the caller passes in.
    /// </summary>
    class RasterUtilities
    {
        #region RasterUtilities

        /// <summary>
        /// Convert raster to feature class
        /// </summary>
        /// <param name="strWorkspace"></param>
        /// <param name="strRaster"></param>
        /// <param name="pFilter"></param>
        /// <param name="pParse"></param>
        /// <param name="pBMPText"></param>
        /// <param name="settings"></param>
        /// <param name="pBMPCriteria"></param>
        /// <param name="pMap"></param>
        /// <returns></returns>
        public static IFeatureClass ConvertRastertoFeature(string strWorkspace, string strRaster, bool pFilter, bool pParse, string pBMPText, SitingToolSettings settings, BMPCriteria pBMPCriteria, IMap pMap)
        {
            // Holds the result and stays null unless every step succeeds, because the catch below
            // swallows the error and the method still returns this.
            IFeatureClass pFeatClass = null;

            BMPobj oBMP = null;
            // All COM references start as null so the finally block can release only those that
            // were actually created before any failure.
            IWorkspaceFactory pWorkspaceFactory = null;
            IRasterWorkspace pRasterWorkspace = null;
            IRasterDataset pRasterDataset = null;
            IWorkspaceFactory pWorkspaceFactory2 = null;
            IFeatureWorkspace pFeatureWorkspace = null;
            IFeatureClass pOutFeatureClass = null;
            IDataset pInDataset = null;
            IWorkspace pWorkspace3 = null;
            IRaster pRaster = null;
            IRaster pOutRaster = null;
            IRasterWorkspace pRasterWorkspace2 = null;   //New
            IWorkspaceFactory pWorkspaceFactory3 = null;  //new

            try
            {
                //Parse a filter from raster:
                string strField = "";
                // An empty BMP name leaves strField empty, and oBMP stays null. With pFilter
                // set and strRaster equal to SLOPE, the slope branch below reads oBMP, so a
                // filter always needs a BMP name.
                if (pBMPText != "")
                {
                    // oBMP is read only in the weighted slope branch below.
                    oBMP = pBMPCriteria.GetOneBMP(pBMPText);
                    // A slope raster is thresholded with the BMP's DC_DS criterion and a flow
                    // raster with DC_DA; for any other raster name strField stays empty.
                    if (strRaster == Resource.SLOPE) strField = pBMPCriteria.GetOneBMP(pBMPText).DC_DS;
                    if (strRaster == Resource.FLOW) strField = pBMPCriteria.GetOneBMP(pBMPText).DC_DA;
                }

                //Create handles for rasters
                pWorkspaceFactory = new RasterWorkspaceFactoryClass();
                // Opens the folder strWorkspace as a raster workspace, and strRaster must name a
                // raster inside it.
                pRasterWorkspace = (IRasterWorkspace)pWorkspaceFactory.OpenFromFile(strWorkspace, 0);
                pRasterDataset = pRasterWorkspace.OpenRasterDataset(strRaster);

                string strExp = null;
                string strQuery = null;
                if (pFilter) //create filter raster
                {
                    // Binds the input under the name held in Resource.RasterCon, which the query
                    // strings below refer to in square brackets.
                    pRaster = pRasterDataset.CreateDefaultRaster();
                    RasterOperators Ops = new RasterOperators(settings, pMap);
                    IMapAlgebraOp pAlgebraOp = Ops.MapAlgebraOp;
                    pAlgebraOp.BindRaster((IGeoDataset)pRaster, Resource.RasterCon);
               
                    // strExp is placed after "[name] " in each query, so Parse_Expression must
                    // return the rest of a condition, such as an operator and a value; pParse and
                    // the cell size go into it.
                    strExp = SitingToolUtilities.Parse_Expression(strField, pParse, Ops.CellSize);

                    if (strRaster == Resource.SLOPE)
                    {
                        // A weight state of "1" selects the multi-class weighted expression, and
                        // any other value gives the two-value slope mask.
                        if (oBMP.DC_DS_Weight_State == "1")
                        {
                            // Parse_Expression2 turns the weights into "condition:value" items
                            // joined by ';', which ParseCriteriaToExp combines with strExp into
                            // one con call.
                            strQuery = ParseCriteriaToExp(SitingToolUtilities.Parse_Expression2(oBMP.DC_DS_Weight, pParse, Ops.CellSize), strExp);
                        }
                        else
                        {
                            // Unweighted slope mask: cells that meet strExp become 0 and all
                            // others -1; with strExp "< 5" the query reads (con([name] < 5,
                            // 0,-1)).
                            strQuery = "(con([" + Resource.RasterCon + "] " + strExp + ", 0,-1))";
                        }
                    }
                    else
                    {
                        // Flow and other rasters become a mask of 1 where strExp holds and 0
                        // elsewhere.
                        strQuery = "(con([" + Resource.RasterCon + "] " + strExp + ", 1,0))";
                    }

                    // The result is a new raster; the binding is dropped once the expression has
                    // run.
                    pOutRaster = (IRaster)pAlgebraOp.Execute(strQuery);
                    pAlgebraOp.UnbindRaster(Resource.RasterCon);
                    // Saves the mask as a GRID under the Resource.RasterCon name in
                    // settings.Rasterfolder, replacing any earlier mask.
                    WriteRasterDatasetToDisk(pOutRaster, Resource.RasterCon, settings);

                    pWorkspaceFactory3 = new RasterWorkspaceFactoryClass();
                    pRasterWorkspace2 = (IRasterWorkspace)pWorkspaceFactory3.OpenFromFile(strWorkspace, 0);
                    // pRasterDataset now points at the saved mask, so the conversion below
                    // polygonizes the mask rather than strRaster. The mask is written to
                    // settings.Rasterfolder but reopened from strWorkspace, so the filter path
                    // needs these two to be the same folder.
                    pRasterDataset = pRasterWorkspace2.OpenRasterDataset(Resource.RasterCon);
                }

                //Delete the output feature class if it exist
                Delete_Dataset_ST(strWorkspace, strRaster + "_Ras");

                //Create workspace handle and feature class
                pWorkspaceFactory2 = new ShapefileWorkspaceFactoryClass();
                // A shapefile workspace on the same folder, so the polygon output is written next
                // to the rasters.
                pFeatureWorkspace = (IFeatureWorkspace)pWorkspaceFactory2.OpenFromFile(strWorkspace, 0);

                IConversionOp pConversion = (IConversionOp)new RasterConversionOp();
                
                #region May 2014 changes
                // The output is named after the input, so a raster X gives X_Ras.shp. The false
                // argument turns off polygon simplification, so boundaries follow cell edges.
                pOutFeatureClass = (IFeatureClass)pConversion.RasterDataToPolygonFeatureData((IGeoDataset)pRasterDataset, (IWorkspace)pFeatureWorkspace, strRaster + "_Ras.shp", false);
                // Removes any earlier copy from the working parent folder before the copy below
                // writes a new one.
                Delete_Dataset_ST(settings.WorkingfolderParent, strRaster + "_Ras");
                pInDataset = (IDataset)pOutFeatureClass;
                // When the dataset cannot be copied, the caller gets the shapefile in strWorkspace
                // rather than the one in the parent folder.
                if (pInDataset.CanCopy())
                {
                    pWorkspace3 = (IWorkspace)pFeatureWorkspace;
                    // The copy target is the workspace for settings.WorkingfolderParent; the
                    // assignment above is replaced at once.
                    pWorkspace3 = SitingToolUtilities.GetWorkspace(settings.WorkingfolderParent);
                    pInDataset.Copy(strRaster + "_Ras", pWorkspace3);
                    // Reopens the copy, so callers work with the parent-folder shapefile.
                    pOutFeatureClass = SitingToolUtilities.OpenShapeFile(settings.WorkingfolderParent, strRaster + "_Ras");
                }
                #endregion May 2014 changes

                pFeatClass = pOutFeatureClass;

            }
            catch (Exception ex)
            {
                // The error is shown and logged, not rethrown, so the caller sees only a null
                // return.
                MessageBox.Show("Error at ConvertRastertoFeature: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at ConvertRastertoFeature: " + ex.Message);
            }
            finally
            {
                #region release resources
                // pOutFeatureClass is not released because it is the returned object, which the
                // caller owns.
                if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                if (pRasterWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterWorkspace);
                // After filtering, this reference is the mask dataset and not the original raster.
                if (pRasterDataset != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterDataset);
                if (pWorkspaceFactory2 != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory2);
                if (pFeatureWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureWorkspace);

                if (pInDataset != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInDataset);
                if (pWorkspace3 != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspace3);
                if (pRaster != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRaster);
                if (pOutRaster != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOutRaster);
                if (pRasterWorkspace2 != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterWorkspace2);
                if (pWorkspaceFactory3 != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory3);

                #endregion
            }
            // Null on any failure.
            return pFeatClass;
        }

        /// <summary>
        /// Builds a single multi-condition con expression. "a:1;b:2" becomes con([R] a and [R]
        /// E,1,[R] b and [R] E,2,-1), where R is the Resource.RasterCon name and E is strExp. Cells
        /// that match no pair get -1. A null allCriteria throws at Split, which is caught and gives
        /// a null return.
        /// </summary>
        public static string ParseCriteriaToExp(string allCriteria, string strExp)
        {
            string sQuery = null;
            int iMaxItems = 0;
            string wWhereClause = null;

            try
            {
                char[] charDelimiters = new char[] { ';' };
                string[] acriteria = allCriteria.Split(charDelimiters);
                // This is the number of ';' items. Split always returns at least one element, so
                // an empty string gives one empty item.
                iMaxItems = acriteria.GetUpperBound(0) - acriteria.GetLowerBound(0) + 1;

                // Build the where clause
                if (iMaxItems > 0)
                {
                    // Because the count is at least 1, the opening "con(" is always written when
                    // Split succeeds.
                    wWhereClause = "con(";
                }
                //Parse the each criteria - up to four
                for (short i = 0; i <= 3; i++)
                {
                    // Only the first four items are used, and any after the fourth are ignored.
                    if (i < iMaxItems)
                    {
                        //Split out the value from the description
                        charDelimiters = new char[] { ':' };
                        // Each item must contain ':'; an item without a value makes the index
                        // below throw, and that error is shown and logged.
                        string[] aSubItem = acriteria[i].Split(charDelimiters);
                        // aSubItem[0] = exp, aSubItem[1] = value, appends to wWhereClause
                        wWhereClause = wWhereClause + "[" + Resource.RasterCon + "] " + aSubItem[0] +
                            " and [" + Resource.RasterCon + "] " + strExp + "," + aSubItem[1].Trim() + ",";
                    }
                } //end for

                // The closing "-1)" is the fallback value for cells that match no pair, the same
                // value the unweighted slope mask uses.
                if (wWhereClause.Length > 0)
                {
                    wWhereClause = wWhereClause + "-1)";
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at ParseCriteriaToExp: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at ParseCriteriaToExp: " + ex.Message);
            }
            // Null when Split failed, because wWhereClause is still null.
            sQuery = wWhereClause;
            return sQuery;
        }

        /// <summary>
        /// Save a raster in the raster folder, replacing an existing one
        /// </summary>
        /// <param name="pRaster"></param>
        /// <param name="pOutName"></param>
        /// <param name="settings"></param>
        private static void WriteRasterDatasetToDisk(IRaster pRaster, string pOutName, SitingToolSettings settings)
        {
            // Replaces a GRID in settings.Rasterfolder: it deletes any existing dataset with that
            // name, then saves pRaster under it. The caller keeps ownership of pRaster, which is
            // not released here.
            IRasterWorkspace pRasterWorkspace = null;
            IWorkspaceFactory pWorkspaceFactory = null;
            IRasterDataset pRasterDataset = null;
            IDataset pInDS = null;
            IDataset pOutDS = null;
            IRasterBandCollection pRasterBands = null;

            try //May 2014 updated to make sure it doesn't leave a lock on the grid
            {
                pWorkspaceFactory = new RasterWorkspaceFactoryClass();
                pRasterWorkspace = (IRasterWorkspace)pWorkspaceFactory.OpenFromFile(settings.Rasterfolder, 0);

                // A GRID is stored as a folder named after the raster, so a directory check tests
                // whether a previous version exists before opening it.
                if (Directory.Exists(settings.Rasterfolder + "\\" + pOutName))
                {
                    pRasterDataset = pRasterWorkspace.OpenRasterDataset(pOutName);
                    if (pRasterDataset != null)
                    {
                        pInDS = (IDataset)pRasterDataset;
                        // When deletion is not allowed, the old grid stays and SaveAs below runs
                        // against the existing name; any error goes to the catch.
                        if (pInDS.CanDelete()) pInDS.Delete();
                        // Cleared after the delete so the finally block does not release
                        // references to a dataset that is gone.
                        pInDS = null;
                        pRasterDataset = null;
                    }
                }

                // Write the dataset out to disk
                pRasterBands = (IRasterBandCollection)pRaster;
                // Saves in the format named by Resource.GRID; the returned dataset is only
                // released, not returned.
                pOutDS = pRasterBands.SaveAs(pOutName, (IWorkspace)pRasterWorkspace, Resource.GRID);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at WriteRasterDatasetToDisk: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at WriteRasterDatasetToDisk: " + ex.Message);
            }
            finally
            {
                #region release resources
                if (pRasterWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterWorkspace);
                if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                if (pInDS != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInDS);
                if (pRasterDataset != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterDataset);
                if (pOutDS != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOutDS);

                #endregion
            }
        }

        /// <summary>
        /// This subroutine used to remove shapefiles stored in the BMP working folder. Fix locking problem.
        /// </summary>
        /// <param name="strWorkspace"></param>
        /// <param name="strDataset"></param>
        public static void Delete_Dataset_ST(string strWorkspace, string strDataset)
        {
            // Deletes a shapefile from a folder. strDataset is given without ".shp", as in
            // strRaster + "_Ras". When no such feature class exists, the method does nothing.
            IWorkspaceFactory pWorkspaceFactory = null;
            IPropertySet pPropertySet = null;
            IFeatureWorkspace pFeatureWorkspace = null;
            IFeatureClass pFeatureClass = null;

            IWorkspace2 pWorkspace2 = null;

            try
            {
                pWorkspaceFactory = new ShapefileWorkspaceFactoryClass();
                pPropertySet = new PropertySetClass();
                // The shapefile workspace is the folder given by the DATABASE property.
                pPropertySet.SetProperty("DATABASE", strWorkspace);

                pFeatureWorkspace = (IFeatureWorkspace)pWorkspaceFactory.Open(pPropertySet, 0);
                pWorkspace2 = (IWorkspace2)pFeatureWorkspace;

                // Checks the name first, so a missing shapefile is skipped and never opened.
                if (pWorkspace2.get_NameExists(esriDatasetType.esriDTFeatureClass, strDataset))
                {
                    //Open the output feature class
                    pFeatureClass = SitingToolUtilities.OpenShapeFile(strWorkspace, strDataset);

                    //Get the Idataset interfaces using the open feature classes
                    IDataset pDataset = null;
                    if (pFeatureClass != null)
                    {
                        pDataset = (IDataset)pFeatureClass;
                        // A dataset that cannot be deleted is left as it is, with no error.
                        if (pDataset.CanDelete()) pDataset.Delete();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Delete_Dataset_ST: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Delete_Dataset_ST: " + ex.Message);
            }
            finally
            {
                #region release resources
                if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                if (pPropertySet != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pPropertySet);
                if (pFeatureWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureWorkspace);
                if (pWorkspace2 != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspace2);
                #endregion
            }
        }

        /// <summary>
        /// Create a join
        /// </summary>
        /// <param name="pLayer"></param>
        /// <param name="pTable"></param>
        /// <param name="pFld1"></param>
        /// <param name="pStTab"></param>
        /// <param name="pFld2"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static string Create_Join(IFeatureLayer pLayer, ITable pTable, string pFld1, ITable pStTab, string pFld2, SitingToolSettings settings)
        {
            // These objects are created before the try, so an error in opening the workspace
            // reaches the caller without the message box or the log.
            IWorkspaceFactory pWorkspaceFactory = new ShapefileWorkspaceFactory();
            IPropertySet pPropertySet = null;

            //Set factory property to data folder (where shapefiles exist) to check if output shapefile already exist
            pPropertySet = new PropertySetClass();
            pPropertySet.SetProperty("DATABASE", settings.WorkingfolderParent);

            // This workspace on the working parent folder is used only to check whether the output
            // name already exists.
            IFeatureWorkspace pFeatureWorkspace = (IFeatureWorkspace)pWorkspaceFactory.Open(pPropertySet, 0);
            IWorkspace2 pWorkspace2 = (IWorkspace2)pFeatureWorkspace;

            IMemoryRelationshipClassFactory pRelationshipFactory = null;
            IRelationshipClass pMemoryRelationClass = null;
            IFeatureClass pOutFeatureClass = null;
            IGeoFeatureLayer pGeoFeatureLayer = null;
            IFeatureLayerDefinition pLayerDefinition = null;
            IFeatureClass pJoinFeatureClass = null;
            IQueryFilter pQueryFilter = null;
            IWorkspaceName pOutWSName = null;

            pRelationshipFactory = new MemoryRelationshipClassFactoryClass();

            try
            {

                // Figure out what layer to work with
                pMemoryRelationClass = pRelationshipFactory.Open(pLayer.Name, (IObjectClass)pStTab, pFld2, (IObjectClass)pTable, pFld1, "forward", "backward", esriRelCardinality.esriRelCardinalityOneToOne);
                IDisplayRelationshipClass pdisplayRCs = (IDisplayRelationshipClass)pLayer;
                // A left inner join keeps only features that have a matching row, and it changes
                // the caller's layer display.
                pdisplayRCs.DisplayRelationshipClass(pMemoryRelationClass, esriJoinType.esriLeftInnerJoin);

                //Access the underlying feature class
                pGeoFeatureLayer = (IGeoFeatureLayer)pLayer; //pass pLayer as a Ifeaturelayer, not Igeofeaturelayer
                pLayerDefinition = (IFeatureLayerDefinition)pGeoFeatureLayer;

                //Get the right feature class
                pJoinFeatureClass = pGeoFeatureLayer.DisplayFeatureClass;

                pQueryFilter = new QueryFilterClass();
                pQueryFilter.WhereClause = pLayerDefinition.DefinitionExpression;
                //Create the selection layer
                IFeatureLayer SubLayer = pLayerDefinition.CreateSelectionLayer(pLayer.Name,  // name
                                                                                true,       // visible
                                                                                "",         // group
                                                                                "");        // layer file path or name

                // The selection layer is used only for the alias of its feature class, which names
                // the output.
                pOutFeatureClass = SubLayer.FeatureClass;

                IDataset pDs = (IDataset)pJoinFeatureClass;
                IDatasetName pInDsName = (IDatasetName)pDs.FullName;
                IFeatureClassName pOutFCName = (IFeatureClassName)new FeatureClassName();
                IDatasetName pOutDsName = (IDatasetName)pOutFCName;


                // Output name is the alias plus "_Join", so an alias Parcels gives Parcels_Join.
                pOutDsName.Name = pOutFeatureClass.AliasName + "_Join";

                //Create a new workspace name
                pOutWSName = (IWorkspaceName)new WorkspaceNameClass();

                pOutWSName.PathName = settings.WorkingfolderParent;
                // The shapefile workspace ProgID makes the export write a shapefile into the
                // working parent folder.
                pOutWSName.WorkspaceFactoryProgID = "esriDataSourcesFile.shapefileworkspacefactory.1";

                pOutDsName.WorkspaceName = pOutWSName;

                // The output copies the feature type, shape type and shape field name of the
                // joined class.
                pOutFCName.FeatureType = pJoinFeatureClass.FeatureType;
                pOutFCName.ShapeType = pJoinFeatureClass.ShapeType;
                pOutFCName.ShapeFieldName = pJoinFeatureClass.ShapeFieldName;

                IExportOperation pExOp = null;
                pExOp = new ExportOperationClass();

                // If the output name already exists, the export is skipped and the existing
                // shapefile is kept, but the name is still returned.
                bool booExists = pWorkspace2.get_NameExists(esriDatasetType.esriDTFeatureClass, pOutDsName.Name);
                if (!booExists)
                {
                    // The null filter, selection and geometry arguments export every feature of
                    // the joined display class.
                    pExOp.ExportFeatureClass(pInDsName, null, null, null, (IFeatureClassName)pOutDsName, 0);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Create_Join: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Create_Join: " + ex.Message);
                // No join was written, so the caller gets the error and no name.
                throw;
            }
            finally
            {
                #region Release Resources
                if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                if (pPropertySet != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pPropertySet);
                if (pFeatureWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureWorkspace);
                if (pWorkspace2 != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspace2);

                if (pRelationshipFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRelationshipFactory);
                if (pMemoryRelationClass != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pMemoryRelationClass);
                // pGeoFeatureLayer and pLayerDefinition are the caller's layer, which the caller
                // goes on using, so they are not released here.
                if (pJoinFeatureClass != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pJoinFeatureClass);
                if (pQueryFilter != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pQueryFilter);
                if (pOutWSName != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOutWSName);
                #endregion
            }
            // Built the same way as the output name, so the caller can open the exported shapefile
            // by this name.
            return pOutFeatureClass.AliasName + "_Join";
        }

        /// <summary>
        /// Delete a raster dataset from the raster folder
        /// </summary>
        /// <param name="name"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static bool Delete_Raster(string name, SitingToolSettings settings)
        {
            // Starts as true so that a raster that is not there counts as deleted.
            bool booDeleted = true;
            IRasterDataset pRasterDS = null;

            try
            {
                // OpenRasterDataset also returns null when it fails with an error, so that case is
                // reported as deleted too.
                pRasterDS = OpenRasterDataset(name, settings);
                if (pRasterDS == null) return booDeleted;//May not Exist, so consider as deleted

                IDataset pDataset = null;
                pDataset = (IDataset)pRasterDS;
                // A dataset that cannot be deleted returns false and stays on disk.
                if (pDataset.CanDelete())
                {
                    pDataset.Delete();
                    booDeleted = true;
                }
                else
                {
                    booDeleted = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Delete_Raster: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Delete_Raster: " + ex.Message);
                // Any error during delete also returns false.
                booDeleted = false;
            }
            finally
            {
                #region release resources
                // Releases the dataset reference whether or not it was deleted.
                if (pRasterDS != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterDS);
                #endregion
            }
            return booDeleted;
        }

        /// <summary>
        /// Open a raster dataset from the raster folder
        /// </summary>
        /// <param name="sRasterDs"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static IRasterDataset OpenRasterDataset(string sRasterDs, SitingToolSettings settings)
        {
            // Returns null when the raster folder or the raster is missing, or on error; otherwise
            // the caller owns the returned dataset.
            IRasterDataset pRasterDataset = null;
            IWorkspaceFactory pWorkspaceFactory = null;
            IRasterWorkspace pRasterWorkspace = null;
            IRaster pRaster = null;

            try
            {
                // A missing raster folder returns null with no message.
                if (!Directory.Exists(settings.Rasterfolder))
                {
                    return null;
                }
                // Opening the raster serves as an existence check; this raster is released in
                // finally and only the dataset is returned.
                pRaster = OpenRasterDatasetFromDisk(sRasterDs, settings);
                if (pRaster == null) return null;

                pWorkspaceFactory = new RasterWorkspaceFactoryClass();
                pRasterWorkspace = (IRasterWorkspace)pWorkspaceFactory.OpenFromFile(settings.Rasterfolder, 0);
                //May 2014 - Changed to workspace issue
                pRasterDataset = pRasterWorkspace.OpenRasterDataset(sRasterDs);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at OpenRasterDataset: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at OpenRasterDataset: " + ex.Message);
            }
            finally
            {
                #region release resources
                if (pRaster != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRaster);
                if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                if (pRasterWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterWorkspace);
                #endregion
            }
            return pRasterDataset;
        }

        /// <summary>
        /// Open a raster from the raster folder
        /// </summary>
        /// <param name="pRasterName"></param>
        /// <param name="settings"></param>
        /// <returns></returns>
        public static IRaster OpenRasterDatasetFromDisk(string pRasterName, SitingToolSettings settings)
        {
            IRaster pRasterOut = null;
            IWorkspaceFactory pWorkspaceFactory = null;
            IRasterWorkspace pRasterWorkspace = null;
            IRasterDataset pRasterDataset = null;

            try
            {
                // Checks for the GRID folder of this raster, so a raster that is not stored as a
                // folder is reported as missing.
                if (!Directory.Exists(settings.Rasterfolder + "\\" + pRasterName))
                {
                    return null;
                }

                pWorkspaceFactory = new RasterWorkspaceFactoryClass();
                pRasterWorkspace = (IRasterWorkspace)pWorkspaceFactory.OpenFromFile(settings.Rasterfolder, 0);

                // The dataset is opened only when the folder is recognized as a raster workspace,
                // and otherwise the null check below returns null.
                if (pRasterWorkspace.IsWorkspace(settings.Rasterfolder))
                {
                    pRasterDataset = pRasterWorkspace.OpenRasterDataset(pRasterName.ToLower());
                }
                if (pRasterDataset == null)
                {
                    return null;
                }
                // The default raster is built from the dataset; the dataset reference is released
                // below while the caller owns the raster.
                pRasterOut = pRasterDataset.CreateDefaultRaster();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at OpenRasterDatasetFromDisk: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at OpenRasterDatasetFromDisk: " + ex.Message);
            }
            #region release resources
            // These releases come after the catch, so they also run when an error was caught.
            if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
            if (pRasterWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterWorkspace);
            if (pRasterDataset != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterDataset);
            #endregion

            return pRasterOut;
        }

        /// <summary>
        /// Calculate Slope
        /// </summary>
        /// <param name="pRasterLayer"></param>
        /// <param name="dScalefac"></param>
        /// <param name="settings"></param>
        public static void Calculate_Slope(IRasterLayer pRasterLayer, double dScalefac, SitingToolSettings settings, IMap pMap)
        {
            IWorkspace pOutWS = null;
            IWorkspaceFactory pWorkspaceFactory = null;
            ISurfaceOp pSurfaceOp = null;
            IRaster pRaster = null;
            IRasterAnalysisGlobalEnvironment pRastAnalEnv;
            double zFac;
            IGeoDataset pOutputGeoDataset;
            ISaveAs2 pSaveAs2;
            RasterOperators Ops = null;
            IMapAlgebraOp pAlgebraOp = null;
            object sfractor = 0;

            try
            {
                pWorkspaceFactory = new RasterWorkspaceFactoryClass();

                // Create the surface operator
                pSurfaceOp = new RasterSurfaceOpClass();
                // The surface operator also serves as its analysis environment, so settings made
                // here apply to the Slope call.
                pRastAnalEnv = (IRasterAnalysisGlobalEnvironment)pSurfaceOp;
                //Set to true to remove esri avoiding data conversion warning
                pRastAnalEnv.AvoidDataConversion = true;

                // pRaster is later reassigned to the integer slope, so the layer's own raster is
                // not the one released in finally.
                pRaster = pRasterLayer.Raster;

                zFac = 0;
                // With ZUnit "Meter" the scale factor is multiplied by 3.2808, so 0.5 gives
                // 1.6404; any other unit uses dScalefac unchanged.
                if (settings.ZUnit == "Meter")
                {
                    zFac = dScalefac * 3.2808; //Universal conversion = 3.2808399
                }
                else
                {
                    zFac = dScalefac;
                }

                // Slope takes its z factor as a ref object, so the double is boxed here.
                sfractor = zFac;
                // Derive slope from the raster
                pOutputGeoDataset = pSurfaceOp.Slope((IGeoDataset)pRaster, esriGeoAnalysisSlopeEnum.esriGeoAnalysisSlopePercentrise, ref sfractor);
                //Convert this to an ISaveAs2
                pSaveAs2 = (ISaveAs2)pOutputGeoDataset;


                pOutWS = pWorkspaceFactory.OpenFromFile(settings.Rasterfolder, 0);
                // Saves the floating-point slope as dSlope in the raster folder, without first
                // deleting an existing one.
                pSaveAs2.SaveAsRasterDataset("dSlope", pOutWS, Resource.GRID, null);

                //Recalculate the Slope layer as integer
                Ops = new RasterOperators(settings, pMap);
                


                pAlgebraOp = Ops.MapAlgebraOp;
                // The expression below names [SLOPE] literally, so it finds this bound raster only
                // when Resource.SLOPE holds that name.
                pAlgebraOp.BindRaster(pOutputGeoDataset, Resource.SLOPE);
                // Int drops the fractional part, so a slope of 7.9 percent becomes 7.
                pRaster = (IRaster)pAlgebraOp.Execute("Int([SLOPE])");
                pAlgebraOp.UnbindRaster(Resource.SLOPE);

                // This integer GRID replaces any earlier one, and it is the slope raster that
                // ConvertRastertoFeature reads and thresholds.
                WriteRasterDatasetToDisk(pRaster, Resource.SLOPE, settings);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Calculate_Slope: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Calculate_Slope: " + ex.Message);
            }
            finally
            {
                if (pOutWS != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOutWS);
                if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                if (pRaster != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRaster);
            }
        }

        /// <summary>
        /// Create Flow Direction rasters
        /// </summary>
        /// <param name="pRaster"></param>
        /// <param name="settings"></param>
        public static void Create_FlowDirectionandAccumulation(IRaster pRaster, SitingToolSettings settings, IMap pMap)
        {
            IWorkspaceFactory pWorkspaceFactory = null;
            IWorkspace pWorkspace = null;
            IRaster pInputRaster = null;
            ISaveAs2 pSaveAs2 = null;
            IRaster flowDirectionGrid = null;
            IRaster flowAccumulationGrid = null;

            try
            {
                // Create the Fill Raster
                pInputRaster = FillRawDEM(pRaster, settings, pMap);
                //Create a workspace factory
                pWorkspaceFactory = new RasterWorkspaceFactoryClass();
                //Open a workspace using the workspace factory
                pWorkspace = pWorkspaceFactory.OpenFromFile(settings.Rasterfolder, 0);

                RasterOperators Ops = new RasterOperators(settings, pMap);
                IHydrologyOp pHydrologyOp = Ops.HydrologyOp;

                // No drop raster: the output is the direction raster that dirFLOW and the
                // accumulation below need.
                flowDirectionGrid = (IRaster)pHydrologyOp.FlowDirection((IGeoDataset)pInputRaster, false, true);
                //Save Flow Direction as dirFLOW
                pSaveAs2 = (ISaveAs2)flowDirectionGrid;
                // The direction grid is saved as dirFLOW in the raster folder, without first
                // deleting an existing one.
                pSaveAs2.SaveAsRasterDataset("dirFLOW", pWorkspace, Resource.GRID, null);

                // Derive Flow Accumulation Grid from Flow Direction Grid
                object missing = System.Reflection.Missing.Value;
                // No weight raster is passed, so each cell's value is the count of cells that flow
                // into it.
                flowAccumulationGrid = (IRaster)pHydrologyOp.FlowAccumulation((IGeoDataset)flowDirectionGrid, ref missing);
                
                // Save Flow Accumulation Grid
                pSaveAs2 = (ISaveAs2)flowAccumulationGrid;
                // Saved under the Resource.FLOW name; this is the raster that
                // ConvertRastertoFeature thresholds with the DC_DA criterion.
                pSaveAs2.SaveAsRasterDataset(Resource.FLOW, pWorkspace, Resource.GRID, null);
                // Cleared so the finally block skips releasing the accumulation raster.
                flowAccumulationGrid = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Create_FlowDirectionandAccumulation: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Create_FlowDirectionandAccumulation: " + ex.Message);
            }
            finally
            {
                if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                if (pWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspace);
                // The filled DEM returned by FillRawDEM is owned here and released once both grids
                // are saved.
                if (pInputRaster != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInputRaster);
                if (flowDirectionGrid != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(flowDirectionGrid);
                if (flowAccumulationGrid != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(flowAccumulationGrid);
            }
        }

        /// <summary>
        /// Fill in the DEM ready for Flow Direction and Accumlation
        /// </summary>
        /// <param name="pDEMRaster"></param>
        /// <returns></returns>
        static private IRaster FillRawDEM(IRaster pDEMRaster, SitingToolSettings settings, IMap pMap)
        {
            // Returns the filled DEM for the caller to own, or null on error.
            IRaster pRaster = null;
            IRaster outputFilledDEM = null;

            try
            {
                RasterOperators Ops = new RasterOperators(settings, pMap);
                IHydrologyOp pHydrologyOp = Ops.HydrologyOp;

                object missing = System.Reflection.Missing.Value;
                // With no z limit passed, every sink is filled, whatever its depth.
                outputFilledDEM = (IRaster)pHydrologyOp.Fill((IGeoDataset)pDEMRaster, ref missing);

                // Write the filled DEM raster out to disk (in GRID format)
                WriteRasterDatasetToDisk(outputFilledDEM, "FillDEM", settings);
                pRaster = outputFilledDEM;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at FillRawDEM: " + ex.Message, Resource.BMPSitingTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at FillRawDEM: " + ex.Message);
            }
            finally
            {
            }
            return pRaster;
        }

        #endregion
    }
}
