/*
 * Helper routines for a map-document extension that prepare and check its inputs before an
 * analysis runs. They confirm the document is saved, find the document's folder from the
 * application's template list, and build the ResultN and Cache paths that are written back into
 * the settings file. Other routines find layers and standalone tables in the map by name, open
 * datasets from shapefile folders, check that the chosen layers share one spatial reference name
 * and that required fields exist with usable types, and can copy the land use raster to the cache
 * and join it to its lookup table. The rest rewrite comparison expressions, build a unique-value
 * renderer and trim strings. Every path built here starts from DefineApplicationPath_ST, and the
 * settings routines load the settings file before changing a value and saving it back. Most
 * methods wrap their work in a try block that shows any exception in a message box, logs it to
 * SitingToolBar.LOGFILE and then returns the default result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.Geoprocessor;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geometry;
using BMPSitingTool.Common;
using BMPSitingTool.Classes;

namespace BMPSitingTool.Utilities
{
    /// <summary>
    /// Holds only static methods, and each one takes the application, map, layer or settings object
    /// it works on as a parameter, so no state is kept between calls except what is written to the
    /// settings file on disk.
    /// </summary>
    class SitingToolUtilities
    {
        /// <summary>
        /// Returns true once the document has a real name. Every ".mxd" is removed from the title
        /// and the rest is compared with "Untitled", so both "Untitled.mxd" and "Untitled" tell the
        /// user to save and give false, while "Site.mxd" gives true. An exception is shown and
        /// logged and also gives false.
        /// </summary>
        public static bool CheckMapDocumentSavedStatus_ST(IApplication m_application)
        {
            bool savedStatus = false;
            try
            {
                DefineApplicationPath_ST(m_application);

                string strTitle = null;
                strTitle = m_application.Document.Title;

                // Replace is case-sensitive, so a title such as "Untitled.MXD" keeps its
                // extension, fails this match and counts as saved.
                if (strTitle.Replace(".mxd", "") == "Untitled")
                {
                    MessageBox.Show("Please save .mxd file to continue. ", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return savedStatus;
                }

                savedStatus = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at CheckMapDocumentSavedStatus_ST: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at CheckMapDocumentSavedStatus_ST: " + ex.Message);
            }
            return savedStatus;
        }

        /// <summary>
        /// Returns the folder of the map document with its trailing separator, or null when the
        /// application is null or a step throws. It takes the last path in the application's
        /// template list and cuts the document's file name out of it, relying on that last entry
        /// being the document's own path. With a last template "D:\Maps\Site.mxd" and title "Site",
        /// the title becomes "Site.mxd" and the result is "D:\Maps\", so callers can append a name
        /// straight onto it.
        /// </summary>
        public static string DefineApplicationPath_ST(IApplication m_application)
        {
            string strPath = null;
            ITemplates pTemplates = null;
            IDocument pDoc = null;
            try
            {
                Int32 nCounter = 0;
                string strActiveTemplatePath = null;
                string strDocTitle = null;

                // A caller that appends to the null result gets only the appended text, because C#
                // treats null as empty in string concatenation; SetDataDirectory_ResultFolder
                // would then work with the relative name "Result1".
                if (m_application == null) return strPath;
                pTemplates = m_application.Templates;
                pDoc = m_application.Document;

                nCounter = pTemplates.Count;
                // Entries are counted from zero, so Count - 1 selects the last one; a list of two
                // entries gives index 1.
                strActiveTemplatePath = pTemplates.get_Item(nCounter - 1);

                strDocTitle = null;
                strDocTitle = pDoc.Title;
                // When the title holds no ".MXD" in any letter case, ".mxd" is appended so it
                // matches the file name inside the template path; a title such as "Site.MXD" is
                // left as it is.
                if (pDoc.Title.ToUpper().Replace(".MXD", "") == pDoc.Title.ToUpper())
                    strDocTitle = pDoc.Title + ".mxd";

                // Replace is case-sensitive and removes every occurrence of the file name, leaving
                // the folder part together with its final separator.
                strActiveTemplatePath = strActiveTemplatePath.Replace(strDocTitle, "");
                strPath = strActiveTemplatePath;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at DefineApplicationPath_ST: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at DefineApplicationPath_ST: " + ex.Message);
            }
            finally
            {
                if (pTemplates != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pTemplates);
                if (pDoc != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pDoc);
            }
            return strPath;
        }

        /// <summary>
        /// Returns true only when neither the document's path nor any of the eleven configured
        /// layer and table names contains a space. Every offending item is added to one message, so
        /// the user sees all the problems at once instead of one per run. Any message, and any
        /// exception, gives false.
        /// </summary>
        public static bool CheckDataPath_LayerName(IApplication m_application, SitingToolSettings m_settings)
        {
            bool chkPath = false;
            try
            {
                string docPath = null;
                string strMessage = "";

                docPath = m_application.Document.Title;
                docPath = docPath.Replace(".mxd", "");
                // The folder from DefineApplicationPath_ST plus the title without ".mxd" is the
                // document's path minus its extension, so a space in either part is caught: "D:\My
                // Maps\" plus "Site" fails because of the folder.
                docPath = DefineApplicationPath_ST(m_application) + docPath;

                // IndexOf returns -1 when there is no space and the position of the first one
                // otherwise, so ">= 0" catches a space anywhere, including a leading one at
                // position 0.
                if (docPath.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in the map document name and path." + Environment.NewLine;
                }

                // Each setting must be non-null. A null value throws, and the catch returns false.
                if (m_settings.DEMdata.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in DEM layer." + Environment.NewLine;
                }

                if (m_settings.Landusedata.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in land use layer." + Environment.NewLine;
                }

                if (m_settings.RasterLanduseData.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in land use raster layer." + Environment.NewLine;
                }

                if (m_settings.Roaddata.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in road layer." + Environment.NewLine;
                }

                if (m_settings.Soildata.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in soil layer." + Environment.NewLine;
                }

                if (m_settings.Streamdata.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in stream layer." + Environment.NewLine;
                }

                if (m_settings.Imperviousdata.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in impervious layer." + Environment.NewLine;
                }

                if (m_settings.WTdata.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in ground water depth layer." + Environment.NewLine;
                }

                if (m_settings.SoilTable.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in soil table." + Environment.NewLine;
                }

                if (m_settings.RasterLanduseTable.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in land use lookup table." + Environment.NewLine;
                }

                if (m_settings.Landownerdata.IndexOf(" ", 0) >= 0)
                {
                    strMessage = strMessage + "There should not be spaces in land ownership layer." + Environment.NewLine;
                }

                // An empty message means every check passed, and control falls through to the true
                // result below the try block.
                if (strMessage != "")
                {
                    MessageBox.Show((strMessage), Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return chkPath;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at CheckDataPath_LayerName: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at CheckDataPath_LayerName: " + ex.Message);
                return chkPath;
            }

            // Reached only when no space was found and nothing threw.
            chkPath = true;
            return chkPath;
        }

        /// <summary>
        /// Creates the next unused numbered result folder beside the map document and records it as
        /// WorkingfolderParent in the settings file. The counter starts at 1 and stops at the first
        /// free number: with Result1 and Result2 present it creates Result3, and with Result1 and
        /// Result3 present it creates Result2. A successful call therefore always gives a folder
        /// that did not exist before.
        /// </summary>
        public static void SetDataDirectory_ResultFolder(IApplication m_application, SitingToolSettings m_settings)
        {
            string applPath = null;
            try
            {
                applPath = DefineApplicationPath_ST(m_application);

                int resultFolders = 1;
                while (System.IO.Directory.Exists(applPath + "Result" + Convert.ToString(resultFolders)))
                {
                    resultFolders++;
                }
                System.IO.Directory.CreateDirectory(applPath + "Result" + Convert.ToString(resultFolders));

                //Load user specified setting
                m_settings.LoadSettings(m_settings.SitingToolSettingsFile);
                // Loading the file first refreshes the other settings from disk, so the save
                // writes them back unchanged beside the new path instead of overwriting them with
                // whatever this object held in memory. The stored folder path has no trailing
                // separator.
                m_settings.WorkingfolderParent = applPath + "Result" + Convert.ToString(resultFolders);
                m_settings.SaveSettings(m_settings.SitingToolSettingsFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at SetDataDirectory_ResultFolder: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at SetDataDirectory_ResultFolder: " + ex.Message);
            }
        }

        /// <summary>
        /// Sets Rasterfolder to the "Cache" folder beside the map document and saves it, using the
        /// same load-then-save order as SetDataDirectory_ResultFolder. Only the path is recorded
        /// here; the folder itself is not created.
        /// </summary>
        public static void SetDataDirectory_CatchFolder(IApplication m_application, SitingToolSettings m_settings)
        {
            string applPath = null;
            try
            {
                applPath = DefineApplicationPath_ST(m_application);

                //Load user specified setting
                m_settings.LoadSettings(m_settings.SitingToolSettingsFile);
                m_settings.Rasterfolder = applPath + "Cache";
                m_settings.SaveSettings(m_settings.SitingToolSettingsFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at SetDataDirectory_CatchFolder: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at SetDataDirectory_CatchFolder: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the raster layer whose name matches RLayerName without regard to case and whose
        /// data source is valid, or null. Only the map's top-level layers are scanned, and the loop
        /// does not stop at a hit, so when several layers match, the last one in map order is
        /// returned.
        /// </summary>
        public static IRasterLayer GetInputRasterLayer(string RLayerName, IMap pMap)
        {
            IRasterLayer pDataout = null;
            ILayer pLyr = null;
            try
            {
                for (short i = 0; i <= pMap.LayerCount - 1; i++)
                {
                    pLyr = pMap.get_Layer(i);
                    // A broken layer (Valid false) or a feature layer with the same name is passed
                    // over and can never be returned.
                    if (pLyr.Name.ToUpper() == RLayerName.ToUpper() && pLyr is IRasterLayer && pLyr.Valid == true)
                    {
                        pDataout = ((IRasterLayer)(pLyr));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at GetInputRasterLayer: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GetInputRasterLayer: " + ex.Message);
            }
            return pDataout;
        }

        /// <summary>
        /// Counts the layers that GetInputRasterLayer would accept, using the same test, so a
        /// result above 1 means that method returns the last of several matches and 0 means it
        /// returns null. If an exception is thrown, the count reached so far is returned.
        /// </summary>
        public static int GetInputRasterLayerCount(string RLayerName, IMap pMap)
        {
            int layerCount = 0;
            ILayer pLyr = null;
            try
            {
                for (short i = 0; i <= pMap.LayerCount - 1; i++)
                {
                    pLyr = pMap.get_Layer(i);
                    if (pLyr.Name.ToUpper() == RLayerName.ToUpper() && pLyr is IRasterLayer && pLyr.Valid == true)
                    {
                        layerCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at GetInputRasterLayerCount: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GetInputRasterLayerCount: " + ex.Message);
            }

            return layerCount;
        }

        /// <summary>
        /// Returns the last top-level layer whose name equals FLayerName exactly, letter case
        /// included, and that is a valid feature or raster layer; otherwise null. Unlike the raster
        /// lookups, the match is case-sensitive. Callers in this class cast the result to ITable or
        /// IRasterLayer according to the setting they looked up.
        /// </summary>
        public static ILayer GetInputFeatureLayer(string FLayerName, IMap pMap)
        {
            ILayer pDataout = null;
            ILayer pLyr = null;
            try
            {
                for (short i = 0; i <= pMap.LayerCount - 1; i++)
                {
                    pLyr = pMap.get_Layer(i);
                    if (pLyr.Name == FLayerName && (pLyr is IFeatureLayer || pLyr is IRasterLayer) && pLyr.Valid == true)
                    {
                        pDataout = pLyr;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at GetInputFeatureLayer: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GetInputFeatureLayer: " + ex.Message);
            }

            return pDataout;
        }

        /// <summary>
        /// Returns the table behind the standalone table in the map whose name matches tableName
        /// without regard to case, or null. The loop runs to the end, so when names are duplicated
        /// the last match wins.
        /// </summary>
        public static ITable GetInputTable(string tableName, IMap pMap)
        {
            ITable pDataout = null;
            IStandaloneTableCollection pStandaloneTableCol = null;
            pStandaloneTableCol = (IStandaloneTableCollection)pMap;
            try
            {
                for (short i = 0; i <= pStandaloneTableCol.StandaloneTableCount - 1; i++)
                {
                    if (pStandaloneTableCol.get_StandaloneTable(i).Name.ToUpper() == tableName.ToUpper())
                    {
                        pDataout = pStandaloneTableCol.get_StandaloneTable(i).Table;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at GetInputTable: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GetInputTable: " + ex.Message);
            }
            return pDataout;
        }

        /// <summary>
        /// Opens the shapefile FLayerName in the folder strWorkspace through OpenShapeFile and
        /// wraps it in a new feature layer named after the feature class alias. The layer is not
        /// added to any map. When the folder is not a shapefile workspace or holds no such feature
        /// class, OpenShapeFile quietly returns null, and so does this method, without a message.
        /// </summary>
        public static IFeatureLayer GetFeatureLayer(string strWorkspace, string FLayerName)
        {
            IFeatureLayer pLayerout = null;
            IFeatureClass pFeatCls = null;
            IFeatureLayer pFeatLayr = null;
            try
            {
                pFeatCls = OpenShapeFile(strWorkspace, FLayerName);
                if (pFeatCls == null) return pLayerout;

                pFeatLayr = new FeatureLayer();
                pFeatLayr.FeatureClass = pFeatCls;
                pFeatLayr.Name = pFeatCls.AliasName;
                // Setting Visible to false keeps the layer from drawing if a caller later adds it
                // to a map.
                pFeatLayr.Visible = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at GetFeatureLayer: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GetFeatureLayer: " + ex.Message);
            }
            pLayerout = pFeatLayr;
            if (pFeatCls != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatCls);
            return pLayerout;
        }

        /// <summary>
        /// Opens the table tableName from the folder strWorkspace through the shapefile workspace
        /// factory and returns it wrapped in a new standalone table that is not part of any map. A
        /// null or empty name returns null without opening a table. A name the workspace cannot
        /// open makes OpenTable throw, which is shown and logged and also gives null.
        /// ValidateDatasets_ST uses this to read the soil and land use tables from the working
        /// folder in join mode.
        /// </summary>
        public static IStandaloneTable GetDataTable(string strWorkspace, string tableName)
        {
            IWorkspaceFactory pWorkspctr = null;
            IPropertySet pPropSet = null;
            IFeatureWorkspace pFeatWorkspace = null;
            IStandaloneTable pStdTable = null;
            ITable pTable = null;
            IStandaloneTable pStandaloneTable = null;

            pWorkspctr = new ShapefileWorkspaceFactoryClass();
            try
            {
                pPropSet = new PropertySetClass();
                pPropSet.SetProperty("DATABASE", strWorkspace);
                pFeatWorkspace = (IFeatureWorkspace)pWorkspctr.Open(pPropSet, 0);
                if (string.IsNullOrEmpty(tableName) == false)
                {
                    pTable = pFeatWorkspace.OpenTable(tableName);

                    pStandaloneTable = new StandaloneTable();
                    pStandaloneTable.Table = pTable;
                    pStdTable = pStandaloneTable;
                }
                else
                {
                    pStdTable = null;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at GetDataTable: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GetDataTable: " + ex.Message);
            }
            finally
            {
                if (pWorkspctr != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspctr);
                if (pPropSet != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pPropSet);
                if (pFeatWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatWorkspace);
            }
            return pStdTable;
        }

        /// <summary>
        /// Creates an in-memory workspace under the name held in Resource.InMemory, opens it with
        /// that name as its DATABASE property and returns the feature class called name. It returns
        /// null when any step throws.
        /// </summary>
        public static IFeatureClass OpenInMemory(string name)
        {
            IFeatureClass pFC = null;
            IWorkspaceFactory pWorkspaceFactory = null;
            IPropertySet pPropertySet = null;
            IFeatureWorkspace pFeatWorkspace = null;
            try
            {
                // Create the memory workspace factory
                IWorkspaceFactory pMemoryWorkspaceFactory = new InMemoryWorkspaceFactoryClass();

                // Create a new memory workspace whose name is arbitrary
                pMemoryWorkspaceFactory.Create("", Resource.InMemory, null, 0);
                pWorkspaceFactory = new ShapefileWorkspaceFactoryClass();

                pPropertySet = new PropertySetClass();
                pPropertySet.SetProperty("DATABASE", Resource.InMemory);
                pFeatWorkspace = (IFeatureWorkspace)pMemoryWorkspaceFactory.Open(pPropertySet, 0);
                pFC = pFeatWorkspace.OpenFeatureClass(name);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at OpenShapeFile: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at OpenShapeFile: " + ex.Message);
            }
            finally
            {
                if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                if (pPropertySet != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pPropertySet);
                if (pFeatWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatWorkspace);
            }
            return pFC;
        }

        /// <summary>
        /// Returns the feature class called name from the shapefile folder dir, or null.
        /// IsWorkspace rules out a folder that is not a shapefile workspace, and get_NameExists
        /// rules out a missing name, so both cases return null quietly instead of throwing; only
        /// other failures reach the message box.
        /// </summary>
        public static IFeatureClass OpenShapeFile(string dir, string name)
        {
            IFeatureClass pFC = null;
            IWorkspaceFactory pWorkspaceFactory = null;
            IPropertySet pPropertySet = null;
            IFeatureWorkspace pFeatWorkspace = null;
            bool boolWs = false;
            try
            {
                pWorkspaceFactory = new ShapefileWorkspaceFactoryClass();
                boolWs = pWorkspaceFactory.IsWorkspace(dir);
                if (boolWs)
                {
                    pPropertySet = new PropertySetClass();
                    pPropertySet.SetProperty("DATABASE", dir);
                    pFeatWorkspace = (IFeatureWorkspace)pWorkspaceFactory.Open(pPropertySet, 0);
                    IWorkspace2 workspace2 = (IWorkspace2)pFeatWorkspace;
                    // A missing shapefile is therefore an ordinary outcome, and callers such as
                    // Delete_Dataset_ST and GetFeatureLayer test for null rather than relying on
                    // an error.
                    if (workspace2.get_NameExists(esriDatasetType.esriDTFeatureClass, name))
                        pFC = pFeatWorkspace.OpenFeatureClass(name);
                    else pFC = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at OpenShapeFile: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at OpenShapeFile: " + ex.Message);
            }
            finally
            {
                if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                if (pPropertySet != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pPropertySet);
                if (pFeatWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatWorkspace);
            }
            return pFC;
        }

        /// <summary>
        /// Follows the same steps as OpenShapeFile but tests for the esriDTTable dataset type and
        /// opens a table. A folder that is not a workspace, or a missing table name, returns null
        /// without a message.
        /// </summary>
        public static ITable OpenTable(string dir, string name)
        {
            ITable pTable = null;
            IWorkspaceFactory pWorkspaceFactory = null;
            IPropertySet pPropertySet = null;
            IFeatureWorkspace pFeatWorkspace = null;
            bool boolWs = false;
            try
            {
                pWorkspaceFactory = new ShapefileWorkspaceFactoryClass();
                boolWs = pWorkspaceFactory.IsWorkspace(dir);
                if (boolWs)
                {
                    pPropertySet = new PropertySetClass();
                    pPropertySet.SetProperty("DATABASE", dir);
                    pFeatWorkspace = (IFeatureWorkspace)pWorkspaceFactory.Open(pPropertySet, 0);
                    IWorkspace2 workspace2 = (IWorkspace2)pFeatWorkspace;
                    if (workspace2.get_NameExists(esriDatasetType.esriDTTable, name))
                        pTable = pFeatWorkspace.OpenTable(name);
                    else pTable = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at OpenTable: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at OpenTable: " + ex.Message);
            }
            finally
            {
                if (pWorkspaceFactory != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWorkspaceFactory);
                if (pPropertySet != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pPropertySet);
                if (pFeatWorkspace != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatWorkspace);
            }
            return pTable;
        }

        /// <summary>
        /// Returns true when every top-level layer named by one of the nine layer settings reports
        /// the same spatial reference name. The first such layer in map order sets the reference;
        /// any later one with a different name shows a mismatch message and makes the method return
        /// false at once. Layers without a spatial reference count as "Undefined", so inputs that
        /// are all undefined pass, but one undefined layer among projected ones fails. Only the
        /// reference names are compared, not their parameters. The two lookup table settings are
        /// not in the list.
        /// </summary>
        public static bool CheckSelectedDataProjection(IMap pMap, SitingToolSettings m_settings)
        {
            bool retVal = false;
            ILayer pLayer = null;
            ISpatialReference spatRef = null;
            Dictionary<string, string> dictSpatialRefCollection = null;
            string sSpatRef = null;
            try
            {
                for (Int16 i = 0; i <= pMap.LayerCount - 1; i++)
                {
                    pLayer = pMap.get_Layer(i);
                    // A layer is included when its name equals any of the layer settings exactly,
                    // letter case included; a null setting never matches.
                    if (pLayer.Name == m_settings.DEMdata | pLayer.Name == m_settings.Landusedata |
                         pLayer.Name == m_settings.RasterLanduseData | pLayer.Name == m_settings.Roaddata |
                         pLayer.Name == m_settings.Soildata | pLayer.Name == m_settings.Streamdata |
                         pLayer.Name == m_settings.Imperviousdata |
                         pLayer.Name == m_settings.WTdata | pLayer.Name == m_settings.Landownerdata)
                    {
                        if (pLayer != null)
                        {
                            spatRef = GetSpatialReferenceForLayer(pLayer);
                            if (spatRef == null)
                            {
                                sSpatRef = "Undefined";
                            }
                            else
                            {
                                sSpatRef = spatRef.Name;
                            }

                            // The dictionary is created on the first match and seeded with that
                            // layer's reference name, so the test below passes for that layer and
                            // every later one is compared with it. For example, a DEM in
                            // "NAD_1983_UTM_Zone_17N" followed by a soil layer with no reference
                            // gives "Undefined", which is not a key, so the method returns false.
                            if (dictSpatialRefCollection == null)
                            {
                                dictSpatialRefCollection = new Dictionary<string, string>();
                                dictSpatialRefCollection.Add(sSpatRef, sSpatRef);
                            }

                            // Only the first name is ever stored, because the method returns at
                            // the first name that differs.
                            if (dictSpatialRefCollection.ContainsKey(sSpatRef) == false)
                            {
                                MessageBox.Show("Spatial Refenece mismatch between input data. Please correct.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return retVal;
                            }
                        }
                    }
                }

                retVal = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at CheckSelectedDataProjection: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at CheckSelectedDataProjection: " + ex.Message);
            }
            finally
            {
                // pLayer is a map layer, which the map keeps, so it is not released here.
                if (spatRef != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(spatRef);
            }
            return retVal;
        }

        /// <summary>
        /// Checks that the input datasets carry the fields the analysis needs, with usable types,
        /// and stops with a message and false at the first problem. With CreateJoin false it checks
        /// the water table, soil, land use and land ownership layers in the map, then the soil and
        /// land use lookup tables among the map's standalone tables. With CreateJoin true it skips
        /// the layer checks and reads both tables from WorkingfolderParent; once the land use table
        /// passes, it also copies the land use raster to the cache, converts it to features and
        /// joins the table to them. A dataset that cannot be found is skipped rather than reported.
        /// </summary>
        public static bool ValidateDatasets_ST(bool CreateJoin, IMap pMap, SitingToolSettings m_settings)
        {
            bool retVal = false;
            ITable pDataset = null;
            IStandaloneTableCollection pStandaloneTableCol = null;
            IStandaloneTable pTable = null;
            Int16 fldtype = 0;

            IDisplayTable pLyrDispTable = null;
            IDisplayTable pTblDispTable = null;

            ITable ptable1 = null;
            ITable ptable2 = null;
            ILayer pLayer = null;
            IFeatureClass pFeatClass = null;

            IFeatureLayer pJoinLayer = null;
            IQueryFilter pQF = null;

            try
            {
                // Reloading the settings file first makes the checks use the saved layer, table
                // and folder names rather than whatever this object held in memory.
                m_settings.LoadSettings(m_settings.SitingToolSettingsFile);

                if (CreateJoin == false)
                {
                    //Check whether data fields are valid.
                    pDataset = (ITable)GetInputFeatureLayer(m_settings.WTdata, pMap);
                    // A missing layer comes back null and its checks are skipped; only a layer
                    // that exists must have the field.
                    if (pDataset != null)
                    {
                        if (pDataset.Fields.FindField("GWdep_ft") == -1)
                        {
                            MessageBox.Show("Water table depth field is missing in water table data (" + m_settings.WTdata + ").\n'GWdep_ft' field should be available for analysis.",
                                Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return retVal;
                        }

                        // The field type is read as its esriFieldType number: 0 small integer, 1
                        // integer, 2 single, 3 double, 4 string. Any of 0 to 3 is accepted here,
                        // so a text depth field fails.
                        fldtype = Convert.ToInt16(pDataset.Fields.get_Field(pDataset.Fields.FindField("GWdep_ft")).Type);
                        if (((fldtype == 0) | (fldtype == 1) | (fldtype == 2) | (fldtype == 3)) == false)
                        {
                            MessageBox.Show("Field \"GWdep_ft\" should be of type integer, short, double or float in water table dat (" + m_settings.WTdata + ").",
                                Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return retVal;
                        }
                    }

                    pDataset = (ITable)GetInputFeatureLayer(m_settings.Soildata, pMap);
                    if (pDataset != null)
                    {
                        if (pDataset.Fields.FindField("MUKEY") == -1)
                        {
                            MessageBox.Show("Relational field is missing in soil data (" + m_settings.Soildata + ").\n'MUKEY' field should be available for analysis.",
                                Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return retVal;
                        }

                        // MUKEY must be a string (type 4); the soil table checked further down
                        // must have the same field with the same type.
                        fldtype = Convert.ToInt16(pDataset.Fields.get_Field(pDataset.Fields.FindField("MUKEY")).Type);
                        if ((fldtype == 4) == false)
                        {
                            MessageBox.Show("Field \"MUKEY\" should be of type string in soil data (" + m_settings.Soildata + ").",
                                Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return retVal;
                        }

                    }

                    pDataset = (ITable)GetInputFeatureLayer(m_settings.Landusedata, pMap);
                    if (pDataset != null)
                    {
                        if (pDataset.Fields.FindField("LU_DESC") == -1)
                        {
                            MessageBox.Show("Land use field is missing in land use data (" + m_settings.Landusedata + ").\n'LU_DESC' field should be available for analysis.",
                                Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return retVal;

                        }

                        fldtype = Convert.ToInt16(pDataset.Fields.get_Field(pDataset.Fields.FindField("LU_DESC")).Type);
                        if ((fldtype == 4) == false)
                        {
                            MessageBox.Show("Field \"LU_DESC\" should be of type string in land use data (" + m_settings.Landusedata + ").",
                                        Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return retVal;
                        }
                    }

                    pDataset = (ITable)GetInputFeatureLayer(m_settings.Landownerdata, pMap);
                    if (pDataset != null)
                    {
                        if (pDataset.Fields.FindField("Ownership") == -1)
                        {
                            MessageBox.Show("Ownership field is missing in land owner data (" + m_settings.Landownerdata + ").\n'Ownership' field should be available for analysis.",
                                Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return retVal;
                        }

                        fldtype = Convert.ToInt16(pDataset.Fields.get_Field(pDataset.Fields.FindField("Ownership")).Type);
                        if ((fldtype == 4) == false)
                        {
                            MessageBox.Show("Field \"Ownership\" should be of type string in land owner data (" + m_settings.Landownerdata + ").",
                                        Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                            return retVal;
                        }
                    }
                }

                // The map's standalone tables are listed through its IStandaloneTableCollection
                // interface.
                pStandaloneTableCol = (IStandaloneTableCollection)pMap;

                Int16 i = 0;
                if (CreateJoin)
                {
                    // In join mode the soil table is opened from disk in the working folder
                    // instead of being taken from the map.
                    pTable = GetDataTable(m_settings.WorkingfolderParent, m_settings.SoilTable);
                }
                else
                {
                    // The name match ignores case and the loop breaks at the first hit, so with
                    // duplicate names the first is used, unlike GetInputTable, which keeps the
                    // last.
                    for (i = 0; i <= pStandaloneTableCol.StandaloneTableCount - 1; i++)
                    {
                        if (pStandaloneTableCol.get_StandaloneTable(i).Name.ToUpper() == m_settings.SoilTable.ToUpper())
                        {
                            pTable = pStandaloneTableCol.get_StandaloneTable(i);
                            break;
                        }
                    }
                }

                if (pTable != null)
                {
                    if (pTable.Table.Fields.FindField("MUKEY") == -1)
                    {
                        MessageBox.Show("Relational field is missing in Soil table (" + m_settings.SoilTable + ").\n'MUKEY' field should be available for analysis.",
                            Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return retVal;
                    }

                    fldtype = Convert.ToInt16(pTable.Table.Fields.get_Field(pTable.Table.Fields.FindField("MUKEY")).Type);
                    if ((fldtype == 4) == false)
                    {
                        MessageBox.Show("Field \"MUKEY\" should be of type string in Soil table (" + m_settings.SoilTable + ").",
                                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return retVal;
                    }

                    if (pTable.Table.Fields.FindField("HYDGRP") == -1)
                    {
                        MessageBox.Show("Hydrogroup field is missing in Soil table (" + m_settings.SoilTable + ").\n'HYDGRP' field should be available for analysis.",
                            Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return retVal;
                    }

                    fldtype = Convert.ToInt16(pTable.Table.Fields.get_Field(pTable.Table.Fields.FindField("HYDGRP")).Type);
                    if ((fldtype == 4) == false)
                    {
                        MessageBox.Show("Field \"HYDGRP\" should be of type string in Soil table (" + m_settings.SoilTable + ").",
                                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return retVal;
                    }

                }
                // Clearing pTable stops the soil table from being checked a second time as the
                // land use table when no land use table is found below.
                pTable = null;

                if (CreateJoin)
                {
                    pTable = GetDataTable(m_settings.WorkingfolderParent, m_settings.RasterLanduseTable);
                }
                else
                {
                    for (i = 0; i <= pStandaloneTableCol.StandaloneTableCount - 1; i++)
                    {
                        // The null test lets an unset land use table setting fall through with
                        // pTable still null, so the land use table checks are skipped.
                        if (m_settings.RasterLanduseTable != null && pStandaloneTableCol.get_StandaloneTable(i).Name.ToUpper() == m_settings.RasterLanduseTable.ToUpper())
                        {
                            pTable = pStandaloneTableCol.get_StandaloneTable(i);
                            break;
                        }
                    }
                }

                if (pTable != null)
                {
                    if (pTable.Table.Fields.FindField("LUCODE") == -1)
                    {
                        MessageBox.Show("Relational field is missing in land use table (" + m_settings.RasterLanduseTable + ").\n'LUCODE' field should be available for analysis.",
                            Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return retVal;
                    }

                    fldtype = Convert.ToInt16(pTable.Table.Fields.get_Field(pTable.Table.Fields.FindField("LUCODE")).Type);
                    // LUCODE must be numeric (types 0 to 3); it is the key matched with GRIDCODE
                    // in the join below. SUITABLE must be numeric too.
                    if (((fldtype == 0) | (fldtype == 1) | (fldtype == 2) | (fldtype == 3)) == false)
                    {
                        MessageBox.Show("Field \"LUCODE\" should be of type integer, short, double or float in land use table (" + m_settings.RasterLanduseTable + ").",
                                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return retVal;
                    }

                    if (pTable.Table.Fields.FindField("SUITABLE") == -1)
                    {
                        MessageBox.Show("SUITABLE field is missing in land use table (" + m_settings.RasterLanduseTable + ").\n'SUITABLE' field should be available for analysis.",
                            Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return retVal;
                    }

                    fldtype = Convert.ToInt16(pTable.Table.Fields.get_Field(pTable.Table.Fields.FindField("SUITABLE")).Type);
                    if (((fldtype == 0) | (fldtype == 1) | (fldtype == 2) | (fldtype == 3)) == false)
                    {
                        MessageBox.Show("Field \"SUITABLE\" should be of type integer, short, double or float in land use table (" + m_settings.RasterLanduseTable + ").",
                                    Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return retVal;
                    }

                    // The join runs only in CreateJoin mode and only when the land use raster
                    // layer named in the settings is in the map; otherwise the method succeeds
                    // after the field checks.
                    if (CreateJoin)
                    {
                        pLayer = GetInputFeatureLayer(m_settings.RasterLanduseData, pMap);
                        if (pLayer != null)
                        {
                            // The raster is copied into Rasterfolder first, and the conversion
                            // below is then given Rasterfolder and the raster's name to read from.
                            if (Copy_RasterData_toCachefolder(m_settings.RasterLanduseData, m_settings, pMap) == false)
                            {
                                retVal = false;
                                MessageBox.Show("Land use raster data could not be exported.",
                                        Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                                return retVal;
                            }

                            pFeatClass = RasterUtilities.ConvertRastertoFeature(m_settings.Rasterfolder, m_settings.RasterLanduseData, false, false, "", m_settings, null, pMap);
                            pJoinLayer = new FeatureLayerClass();
                            pJoinLayer.FeatureClass = pFeatClass;

                            // The display tables of the converted feature layer and of the lookup
                            // table are the two sides of the join: GRIDCODE on the features is
                            // matched to LUCODE in the table.
                            pLyrDispTable = (IDisplayTable)pJoinLayer;
                            ptable1 = pLyrDispTable.DisplayTable;

                            pTblDispTable = (IDisplayTable)pTable;
                            pQF = new QueryFilterClass();
                            ptable2 = pTblDispTable.DisplayTable;
                            // The name returned by Create_Join replaces RasterLanduseData in
                            // memory only. Nothing here saves the settings, so the change lasts
                            // only as long as this settings object unless the caller saves it.
                            m_settings.RasterLanduseData = RasterUtilities.Create_Join(pJoinLayer, ptable1, "GRIDCODE", ptable2, "LUCODE", m_settings);
                        }
                    }
                }

                // Reached only when every dataset that was found passed its checks and, in join
                // mode, the join call returned.
                retVal = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at ValidateDatasets_ST: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at ValidateDatasets_ST: " + ex.Message);
            }
            finally
            {
                // pDataset, pStandaloneTableCol, pLayer and, without CreateJoin, pTable are the
                // caller's map and its layers and tables, so they are not released here.
                if (pTable != null && CreateJoin) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pTable);
                if (pLyrDispTable != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pLyrDispTable);
                if (pTblDispTable != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pTblDispTable);
                if (ptable1 != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(ptable1);
                if (ptable2 != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(ptable2);
                if (pFeatClass != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatClass);
                if (pJoinLayer != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pJoinLayer);
                if (pQF != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pQF);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the spatial reference of a feature layer's feature class or of a raster layer's
        /// raster. It returns null for any other kind of layer or when a step throws;
        /// CheckSelectedDataProjection treats that null as "Undefined".
        /// </summary>
        public static ISpatialReference GetSpatialReferenceForLayer(ILayer pLayer)
        {
            ISpatialReference spatRef = null;
            IFeatureLayer pFeatLayer = null;
            IRasterLayer pRasterLayer = null;
            IGeoDataset pGeoDataset = null;
            IRasterProps pRasterProps = null;
            try
            {
                // Feature layers are tested first; a layer of neither kind leaves spatRef null.
                if (pLayer is IFeatureLayer)
                {
                    pFeatLayer = ((IFeatureLayer)(pLayer));
                    pGeoDataset = (IGeoDataset)pFeatLayer.FeatureClass;
                    spatRef = pGeoDataset.SpatialReference;
                }
                else if (pLayer is IRasterLayer)
                {
                    pRasterLayer = ((IRasterLayer)(pLayer));
                    pRasterProps = (IRasterProps)pRasterLayer.Raster;
                    spatRef = pRasterProps.SpatialReference;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at GetSpatialReferenceForLayer: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GetSpatialReferenceForLayer: " + ex.Message);
            }

            // pFeatLayer and pRasterLayer are the caller's layer, so they are not released here.
            if (pGeoDataset != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pGeoDataset);
            if (pRasterProps != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pRasterProps);

            return spatRef;
        }

        /// <summary>
        /// Copies the raster layer named strRaster into the settings' Rasterfolder. It returns
        /// false only when no layer with that exact name is found. Copy_Raster_Data reports its own
        /// errors and returns nothing, so true means only that the layer was found and the copy was
        /// attempted.
        /// </summary>
        public static bool Copy_RasterData_toCachefolder(string strRaster, SitingToolSettings m_settings, IMap pMap)
        {
            bool retVal = true;
            IRasterLayer pLayerHandle = null;
            try
            {
                pLayerHandle = (IRasterLayer)GetInputFeatureLayer(strRaster, pMap);
                if (pLayerHandle != null)
                {
                    Copy_Raster_Data(strRaster, (IDataLayer)pLayerHandle, m_settings.Rasterfolder, pMap);
                }
                else
                {
                    retVal = false;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Copy_RasterData_toCachefolder: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Copy_RasterData_toCachefolder: " + ex.Message);
            }
            // pLayerHandle is a map layer, which the map keeps, so it is not released here.
            return retVal;
        }

        /// <summary>
        /// Copies the raster behind pRasterLayer into strCopyTo under the trimmed name strRaster
        /// with the CopyRaster geoprocessing tool, then removes from the map any raster layer of
        /// that name whose source is in strCopyTo. The source path is the layer's workspace path
        /// plus its dataset name. The copy is skipped when any of three companion files for that
        /// name already exists in the target folder, and their presence is taken to mean the raster
        /// was copied before.
        /// </summary>
        public static void Copy_Raster_Data(string strRaster, IDataLayer pRasterLayer, string strCopyTo, IMap pMap)
        {
            // Trimming keeps stray spaces out of the output dataset name and out of the file
            // checks below.
            strRaster = strRaster.Trim();
            IDatasetName dsName = null;
            dsName = (IDatasetName)pRasterLayer.DataSourceName;

            Geoprocessor gp = new Geoprocessor();
            CopyRaster copyRaster = new CopyRaster();
            try
            {
                copyRaster.in_raster = dsName.WorkspaceName.PathName + "/" + dsName.Name;
                copyRaster.out_rasterdataset = strCopyTo + "/" + strRaster;

                // The checks look for "<name>.aux.xml", for "<name>" with the extension in
                // Resource.XMLFileExt, and for "<name>.aux"; if any one of them exists, the tool
                // is not run.
                if (!System.IO.File.Exists(strCopyTo + "\\" + strRaster + ".aux.xml") && !System.IO.File.Exists(strCopyTo + "\\" + strRaster + Resource.XMLFileExt) && !System.IO.File.Exists(strCopyTo + "\\" + strRaster + ".aux"))
                {
                    gp.Execute(copyRaster, null);
                }

                // Layer removal runs whether or not the copy ran, so a layer already pointing at
                // the cached copy is dropped from the map either way.
                RemoveRasterLayer(strRaster, strCopyTo, pMap);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Copy_Raster_Data: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Copy_Raster_Data: " + ex.Message);
            }
            // The layer passed in is the caller's map layer, so it is not released here.
            if (dsName != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(dsName);
        }

        /// <summary>
        /// Deletes from the map every valid top-level raster layer whose name matches strRaster
        /// without regard to case and whose source workspace path equals path followed by a
        /// backslash. The path test is an exact string comparison, so with path "D:\Maps\Cache" a
        /// layer stored in "D:\Maps\Cache\" is removed, but one stored in "d:\maps\cache\" or in
        /// any other folder stays.
        /// </summary>
        private static void RemoveRasterLayer(string strRaster, string path, IMap pMap)
        {
            IDatasetName dsName = null;
            IDataLayer pDataLayer = null;
            ILayer pLayer = null;
            try
            {
                for (short i = 0; i <= pMap.LayerCount - 1; i++)
                {
                    pLayer = pMap.get_Layer(i);
                    if (pLayer.Name.ToUpper() == strRaster.ToUpper() && pLayer is IRasterLayer && pLayer.Valid == true)
                    {
                        pDataLayer = ((IDataLayer)(pLayer));
                        dsName = (IDatasetName)pDataLayer.DataSourceName;

                        if (dsName.WorkspaceName.PathName == path + "\\")
                        {
                            // The index steps back after a layer is deleted, so the layer that
                            // shifts into the freed slot is looked at too.
                            pMap.DeleteLayer(pLayer);
                            i--;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at RemoveRasterLayer: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at RemoveRasterLayer: " + ex.Message);
            }
            if (pDataLayer != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pDataLayer);
            if (dsName != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(dsName);
        }

        /// <summary>
        /// Deletes the shapefile strDataset from the folder strWorkspace when it exists and its
        /// dataset allows deletion. A missing file, or a folder that is not a shapefile workspace,
        /// makes OpenShapeFile return null, so nothing happens and no message appears.
        /// </summary>
        public static void Delete_Dataset_ST(string strWorkspace, string strDataset)
        {
            IFeatureClass pFeatCls = null;
            IDataset pDataset = null;
            try
            {
                pFeatCls = OpenShapeFile(strWorkspace, strDataset);
                pDataset = null;
                if (pFeatCls != null)
                {
                    pDataset = (IDataset)pFeatCls;
                    // CanDelete is checked first, so a dataset that reports it cannot be deleted
                    // is left in place without an error.
                    if (pDataset.CanDelete()) pDataset.Delete();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Delete_Dataset_ST: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Delete_Dataset_ST: " + ex.Message);
            }

            if (pFeatCls != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatCls);
        }

        /// <summary>
        /// Deletes the table strDataset from the folder strWorkspace in the same way
        /// Delete_Dataset_ST deletes a shapefile; a missing table does nothing.
        /// </summary>
        public static void Delete_Table(string strWorkspace, string strDataset)
        {
            ITable pTable = null;
            IDataset pDataset = null;
            try
            {
                pTable = OpenTable(strWorkspace, strDataset);
                pDataset = null;
                if (pTable != null)
                {
                    pDataset = (IDataset)pTable;
                    if (pDataset.CanDelete()) pDataset.Delete();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Delete_Table: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Delete_Table: " + ex.Message);
            }

            if (pTable != null) ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pTable);
        }

        /// <summary>
        /// Opens the folder sPath as a shapefile workspace. A path that cannot be opened is shown
        /// and logged, and the method returns null.
        /// </summary>
        public static IWorkspace GetWorkspace(string sPath)
        {
            IWorkspace pWorkspace = null;
            IWorkspaceFactory pWorkspaceFact = null;
            try
            {
                pWorkspaceFact = new ShapefileWorkspaceFactoryClass();
                pWorkspace = pWorkspaceFact.OpenFromFile(sPath, 0);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at GetWorkspace: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at GetWorkspace: " + ex.Message);
            }
            return pWorkspace;
        }

        /// <summary>
        /// Splits a comparison such as "&gt;=10" into its leading non-numeric prefix and the number
        /// after it, joined by a space. Each character is tested on its own with IsNumeric, so the
        /// prefix runs up to the first digit. With pParse true the number is divided by
        /// 2.295675E-05 times the square of cellSize: "&gt;=10" with cellSize 10 divides 10 by
        /// 0.002295675 and gives "&gt;= " followed by about 4356. With pParse false the rest is
        /// kept as written, giving "&gt;= 10".
        /// </summary>
        public static string Parse_Expression(string strExp, bool pParse, double cellSize)
        {
            string retVal = null;
            string cTemp = null;
            int nCounter = 0;
            try
            {
                // An empty expression makes this Substring throw, so the result is null. An
                // expression with no digit runs the loop past its end, and the catch then returns
                // the prefix gathered so far.
                cTemp = strExp.Substring(nCounter, 1);

                // A minus sign or a decimal point on its own is not numeric, so "<-5" gives the
                // prefix "<-" and the number 5.
                while (IsNumeric(cTemp) == false)
                {
                    retVal = retVal + cTemp;
                    nCounter = nCounter + 1;
                    cTemp = strExp.Substring(nCounter, 1);
                }

                if (pParse == true)
                {
                    retVal = retVal + " " + Convert.ToDouble(strExp.Substring(nCounter).Trim()) / (2.295675E-05 * cellSize * cellSize);
                }
                else
                {
                    retVal = retVal + " " + strExp.Substring(nCounter).Trim();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Parse_Expression: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Parse_Expression: " + ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// This walks the whole expression and rebuilds it, converting each number the same way
        /// Parse_Expression does. A decimal point after a digit belongs to the number, so "2.5" is
        /// one number; a minus sign is not numeric on its own.
        /// </summary>
        public static string Parse_Expression2(string strExp, bool pParse, double cellSize)
        {
            string retVal = null;
            string cTemp = null;
            string cTemp1 = null;
            string lastStrVal = null;
            bool bNumVal = false;
            bool bDigit = false;

            try
            {
                // Digits are not written as they are read. They collect in lastStrVal and are
                // written when the first non-digit after them arrives, or after the loop if the
                // number ends the expression.
                for (int i = 0; i < strExp.Length; i++)
                {
                    cTemp = strExp.Substring(i, 1);
                    // At this point bNumVal still describes the previous character; it is updated
                    // only at the bottom of the loop.
                    bDigit = IsNumeric(cTemp) | (bNumVal & cTemp == ".");
                    // Comparison characters are copied straight to the output. The look-ahead
                    // reads the next character, so an expression that ends in one of them makes
                    // Substring throw, and the catch returns the text built so far.
                    if ((cTemp == "<" | cTemp == ">" | cTemp == "="))
                    {
                        cTemp1 = strExp.Substring(i + 1, 1);
                        if ((cTemp1 == "="))
                        {
                            retVal = retVal + cTemp;
                        }
                        else
                        {
                            retVal = retVal + cTemp;
                        }
                    }
                    else
                    {
                        if (bDigit == false)
                        {
                            // A pending number is written here, with a space before it and the
                            // current character after it: with pParse false, "x<10 and" gives "x<
                            // 10 and".
                            if (bNumVal == true)
                            {
                                if (pParse == true)
                                {
                                    retVal = retVal + " " + Convert.ToDouble(lastStrVal) / (2.295675E-05 * cellSize * cellSize) + cTemp;
                                }
                                else
                                {
                                    retVal = retVal + " " + lastStrVal + cTemp;
                                }
                            }
                            else
                            {
                                // Characters outside numbers are copied one at a time, unchanged.
                                retVal = retVal + cTemp;
                            }
                        }
                    }

                    // The tracking is updated after the output step, so the next character sees
                    // whether this one was part of a number.
                    if (bDigit == true)
                    {
                        bNumVal = true;
                        lastStrVal = lastStrVal + cTemp;
                    }
                    else
                    {
                        bNumVal = false;
                        lastStrVal = "";
                    }
                }

                // A trailing number gets the same cell conversion as the others when pParse is
                // true; otherwise it is appended as it stands, without a leading space.
                if (string.IsNullOrEmpty(lastStrVal) == false)
                {
                    // For ">= 10" with pParse false, the characters ">", "=" and the space are
                    // copied, "10" is held in lastStrVal and appended here, and the result is ">=
                    // 10"; with pParse true and cellSize 10 the result is ">= ", then another
                    // space, then about 4356.
                    if (pParse == true)
                        retVal = retVal + " " + Convert.ToDouble(lastStrVal) / (2.295675E-05 * cellSize * cellSize);
                    else
                        retVal = retVal + lastStrVal;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at Parse_Expression2: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Parse_Expression2: " + ex.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Returns false for null and for a DateTime. It returns true without parsing for boxed
        /// short, int, long, decimal, float, double and bool values. Anything else counts as
        /// numeric only if its text parses as a double under the current culture. The expression
        /// parsers pass single characters, for which a digit parses but a space, a sign or a point
        /// on its own does not.
        /// </summary>
        public static bool IsNumeric(object Expression)
        {
            bool isNum;

            if (Expression == null || Expression is DateTime)
                return false;

            // Byte, sbyte and unsigned types are not listed here, so they fall through to the
            // parse of their text, which succeeds.
            if (Expression is Int16 || Expression is Int32 || Expression is Int64 || Expression is Decimal || Expression is Single || Expression is Double || Expression is Boolean)
                return true;

            try
            {
                if (Expression is string)
                    double.Parse(Expression as string);
                else
                    double.Parse(Expression.ToString());
                isNum = true;
            }
            catch { isNum = false; }

            return isNum;
        }

        /// <summary>
        /// Renders the layer by the unique combinations of the ';'-separated fields (the composite's
        /// practice fields), one solid fill of its own colour per combination, under the heading.
        /// </summary>
        public static void RenderUniqueValueFillSymbol_ST(IFeatureLayer pFeatLyr, string strFields, string strHeading)
        {
            try
            {
                // Colours are given out in the order combinations are first met and then repeat:
                // the index is the number of values found so far modulo 8, so the ninth distinct
                // combination gets Lime again.
                System.Drawing.Color[] colors = { System.Drawing.Color.Lime, System.Drawing.Color.Orange, System.Drawing.Color.DodgerBlue, System.Drawing.Color.Gold, System.Drawing.Color.Orchid, System.Drawing.Color.Turquoise, System.Drawing.Color.Tomato, System.Drawing.Color.YellowGreen };
                // The field names are split on ';' exactly as written, spaces included.
                string[] fields = strFields.Split(';');
                ESRI.ArcGIS.Carto.IUniqueValueRenderer pRender = new ESRI.ArcGIS.Carto.UniqueValueRendererClass();
                pRender.FieldCount = fields.Length;
                for (int i = 0; i < fields.Length; i++)
                    pRender.set_Field(i, fields[i]);
                // The same delimiter joins the row values below, so each value added has the form
                // the renderer builds from the same fields, such as "P1, Yes" for two fields.
                pRender.FieldDelimiter = ", ";

                ITable pTable = (ITable)pFeatLyr.FeatureClass;
                // FindField returns -1 for a missing field, and reading index -1 from a row
                // throws, so one misspelt field stops the method before a renderer is assigned.
                int[] indexes = Array.ConvertAll(fields, f => pTable.FindField(f));
                List<string> values = new List<string>();
                // Every row of the feature class is read once with no filter, and each row is
                // checked against the list of values found so far.
                ICursor pCursor = pTable.Search(null, false);
                IRow pRow = pCursor.NextRow();
                while (pRow != null)
                {
                    string strValue = string.Join(pRender.FieldDelimiter, Array.ConvertAll(indexes, i => Convert.ToString(pRow.get_Value(i))));
                    // Only the first occurrence of a combination adds a symbol, so each distinct
                    // value appears once in the renderer, in the order first met, all under the
                    // heading strHeading.
                    if (!values.Contains(strValue))
                    {
                        ESRI.ArcGIS.Display.IRgbColor pColor = new ESRI.ArcGIS.Display.RgbColor();
                        // ToOle gives the colour as the OLE colour integer that the RGB property
                        // takes.
                        pColor.RGB = System.Drawing.ColorTranslator.ToOle(colors[values.Count % colors.Length]);
                        ESRI.ArcGIS.Display.ISimpleFillSymbol pFillSym = new ESRI.ArcGIS.Display.SimpleFillSymbol();
                        pFillSym.Color = pColor;
                        pFillSym.Style = ESRI.ArcGIS.Display.esriSimpleFillStyle.esriSFSSolid;
                        pRender.AddValue(strValue, strHeading, (ESRI.ArcGIS.Display.ISymbol)pFillSym);
                        values.Add(strValue);
                    }
                    // NextRow returns null after the last row, which ends the loop; the renderer
                    // is then assigned to the layer, and no redraw is requested here.
                    pRow = pCursor.NextRow();
                }
                ((IGeoFeatureLayer)pFeatLyr).Renderer = (IFeatureRenderer)pRender;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at RenderUniqueValueFillSymbol_ST: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at RenderUniqueValueFillSymbol_ST: " + ex.Message);
            }
        }

        /// <summary>
        /// Removes every leading and trailing copy of sFind: "__a_b__" with '_' gives "a_b", and a
        /// string made only of that character gives "". A null strSearch throws to the caller,
        /// because this method has no try block.
        /// </summary>
        public static string Generic_Trim(string strSearch, char sFind)
        {
            string strOut = null;
            strSearch = strSearch.TrimEnd(sFind);
            strSearch = strSearch.TrimStart(sFind);
            strOut = strSearch;
            return strOut;
        }
    }
}
