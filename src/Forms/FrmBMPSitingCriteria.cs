/*
 * Lets the user view, check and save the siting criteria of each selected practice, and starts a
 * siting run over them. The combo box switches between practices: Store_Criteria writes the
 * controls back into the shown practice's BMPobj before any switch, save or run, and Show_Criteria
 * then fills the controls from the next practice. The helpers for a run work on shapefile copies
 * in a numbered result folder. There, inputs are exported or copied, filtered and optionally
 * dissolved and renamed, weighted by soil group, summed, and reduced by Clean_Layer to a layer
 * holding only the practice name and its weight. The settings, criteria and selected practices are
 * set from outside before the form loads, and the counters in SitingToolGlobal keep intermediate
 * names apart between runs.
 */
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
        /// The ArcMap application. Its document's focus map is where inputs are looked up by layer
        /// name and where results are added.
        /// </summary>
        private IApplication m_application;
        /// <summary>
        /// Input layer and table names and the folders. WorkingfolderParent is the result folder
        /// that every intermediate and result shapefile goes to; Rasterfolder is the cache that
        /// Copy_from_Cache reads the slope and flow data from.
        /// </summary>
        private SitingToolSettings _settings;
        /// <summary>
        /// The criteria of all practices. Store_Criteria and the weight dialog edit them in memory,
        /// and only cmdSave_Click writes them to the criteria file.
        /// </summary>
        private BMPCriteria _bMPCriteria;
        /// <summary>
        /// The practices chosen for this run. Their order sets the combo box items and the order in
        /// which ComputeProgressCount adds up their steps.
        /// </summary>
        private SelectedBMPType _selectedBMPType;
        /// <summary>
        /// The layer-name form of the practice being generated; its intermediate and result names
        /// start with it.
        /// </summary>
        private string strResult;
        /// <summary>For each selected practice, the progress bar's value once that practice is done.</summary>
        private System.Collections.Generic.Dictionary<string, int> numProgressEachBMP = new System.Collections.Generic.Dictionary<string, int>();
        /// <summary>The field that summarizeWeights fills and the result layer keeps.</summary>
        private const string strWeightField = "Weight";

        public FrmBMPSitingCriteria()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This property is write-only and must be set before Load or any run, because every map
        /// access casts its Document to IMxDocument.
        /// </summary>
        public IApplication ArcGISApplication
        {
            set { m_application = value; }
        }

        public SitingToolSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }

        internal BMPCriteria BMPCriteria
        {
            get { return _bMPCriteria; }
            set { _bMPCriteria = value; }
        }

        internal SelectedBMPType SelectedBMPType
        {
            get { return _selectedBMPType; }
            set { _selectedBMPType = value; }
        }

        /// <summary>
        /// Starts a siting run of every selected practice. Each run gets the next number, which all
        /// its intermediate and result names carry.
        /// </summary>
        private void cmdRun_Click(object sender, EventArgs e)
        {
            // Any exception reaching the catch below ends the run for all remaining practices; it
            // is shown and logged.
            try
            {
                // The shown practice's unsaved edits go into its BMPobj first, so the run uses
                // what the controls show.
                Store_Criteria(strShownBMP);
                // The run number becomes part of the names of dissolved intermediates (name + Dis
                // + "_" + run + "_" + soil count). This keeps them apart from those of an earlier
                // run that used the same folder names.
                SitingToolGlobal.appCount++;
                // An empty list, passed by reference to the run.
                System.Collections.ArrayList pcolResult = new System.Collections.ArrayList();
                Generate_Selected_BMPs(ref pcolResult);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at cmdRun_Click: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at cmdRun_Click: " + ex.Message);
            }
        }

        /// <summary>
        /// Map units per foot: criteria distances are given in feet, and a DEM in feet needs no z
        /// factor on a map in feet.
        /// </summary>
        private double Get_Scale_Factor(esriUnits pUnits)
        {
            // Example: a map in meters gives 0.3048, so a 100 ft buffer becomes 30.48 map units.
            // Feet, and any unit not listed, give 1, which leaves distances unchanged.
            switch (pUnits)
            {
                case esriUnits.esriMeters:
                    return 0.3048;
                case esriUnits.esriKilometers:
                    return 0.0003048;
                case esriUnits.esriCentimeters:
                    return 30.48;
                case esriUnits.esriMillimeters:
                    return 304.8;
                case esriUnits.esriInches:
                    return 12;
                case esriUnits.esriYards:
                    return 1.0 / 3.0;
                case esriUnits.esriMiles:
                    return 1.0 / 5280;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// The practice's name as layer and shapefile names take it: letters and digits only, so
        /// "Green Roof" gives "GreenRoof".
        /// </summary>
        private string GetBMPLayerNameFromTypeName(string strBMPType)
        {
            // char.IsLetterOrDigit also keeps non-ASCII letters and digits. A name made only of
            // spaces or punctuation gives an empty string.
            return new string(strBMPType.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// The number of progress steps of a run: one per criterion that Generate_One_BMP applies
        /// (on, with its input set), and one more per practice. numProgressEachBMP gets the running
        /// total at the end of each practice.
        /// </summary>
        private int ComputeProgressCount()
        {
            int total = 0;
            // Cleared so that practices from an earlier run, or ones deselected since, leave no
            // entries.
            numProgressEachBMP.Clear();
            foreach (string strBMP in _selectedBMPType.SelectedBMP)
            {
                BMPobj oBMP = _bMPCriteria.GetOneBMP(strBMP);
                // The two arrays run in parallel: states[i] switches the criterion whose input is
                // inputs[i]. Drainage area and slope both read the DEM, so it appears twice.
                string[] states = { oBMP.DC_RB_State, oBMP.DC_SB_State, oBMP.DC_WT_State, oBMP.DC_HG_State, oBMP.DC_BB_State, oBMP.DC_RLU_State, oBMP.DC_LO_State, oBMP.DC_IMP_State, oBMP.DC_DA_State, oBMP.DC_DS_State };
                string[] inputs = { Settings.Roaddata, Settings.Streamdata, Settings.WTdata, Settings.Soildata, Settings.Landusedata, Settings.RasterLanduseData, Settings.Landownerdata, Settings.Imperviousdata, Settings.DEMdata, Settings.DEMdata };
                // One step for the practice itself, counted before its criteria.
                total++;
                for (int i = 0; i < states.Length; i++)
                {
                    if (states[i] == "1" && !string.IsNullOrEmpty(inputs[i]))
                        total++;
                }
                // Example: practice P1 has road and stream buffers on with both inputs set, giving
                // 1 + 2 = 3. P2 has only drainage area on, bringing the total to 3 + 1 + 1 = 5.
                // The map then holds P1 → 3 and P2 → 5.
                numProgressEachBMP[strBMP] = total;
            }
            return total;
        }

        private void UpdateProgressBar()
        {
            // Moves the bar by its Step. The Refresh repaints at once, because the run holds the
            // UI thread and paint messages would otherwise wait until it ends.
            sitingProgressBar.PerformStep();
            sitingProgressBar.Refresh();
        }

        /// <summary>Sets the progress bar to the given step count.</summary>
        private void AdjustProgressBar(int iValue)
        {
            // Clamped because setting Value outside Minimum..Maximum throws. For example, with
            // Maximum 5, a value of 7 sets 5 and -1 sets Minimum.
            sitingProgressBar.Value = Math.Max(sitingProgressBar.Minimum, Math.Min(sitingProgressBar.Maximum, iValue));
            sitingProgressBar.Refresh();
        }

        /// <summary>
        /// Gives the run a new ResultN folder beside the map document, makes sure the cache folder
        /// exists, and copies the soil table and the land use lookup table into the result folder,
        /// where the run reads them.
        /// </summary>
        private bool CreateWorkfolder()
        {
            try
            {
                IMxDocument pDoc = (IMxDocument)m_application.Document;
                IMap pMap = pDoc.FocusMap;

                // Sets the result folder in the settings, so WorkingfolderParent below already
                // names the new folder.
                SitingToolUtilities.SetDataDirectory_ResultFolder(m_application, _settings);
                // CreateDirectory does nothing when the cache folder already exists.
                Directory.CreateDirectory(_settings.Rasterfolder);

                IWorkspace pWorkspace = SitingToolUtilities.GetWorkspace(_settings.WorkingfolderParent);
                // Tables are looked up in the map. A table that is not there is skipped, and
                // nothing here reports it.
                ITable pTable = SitingToolUtilities.GetInputTable(_settings.SoilTable, pMap);
                if (pTable != null)
                    Copy_Table_Data(pTable, _settings.SoilTable, pWorkspace);
                pTable = SitingToolUtilities.GetInputTable(_settings.RasterLanduseTable, pMap);
                if (pTable != null)
                    Copy_Table_Data(pTable, _settings.RasterLanduseTable, pWorkspace);
                // true only means these steps ran. A failed table export is reported by
                // Copy_Table_Data itself and does not change this result.
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at CreateWorkfolder: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at CreateWorkfolder: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Exports the features of the map layer strLayerName into the result folder as a shapefile
        /// of the same name. Practices that share an input share its copy. Returns false when the
        /// layer is not in the map or the export fails.
        /// </summary>
        private bool Copy_FeatureData_toWorkfolder(string strLayerName)
        {
            IMxDocument pDoc = (IMxDocument)m_application.Document;
            IMap pMap = pDoc.FocusMap;
            try
            {
                // An existing shapefile of this name in the result folder is reused as it is; its
                // contents are not compared with the layer.
                if (SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strLayerName) != null)
                    return true;

                // The name is matched against the map's layers, so strLayerName is both the input
                // layer's name and the output shapefile's name.
                IFeatureLayer pLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strLayerName, pMap);
                if (pLayer == null)
                    return false;

                IDataset pInDS = (IDataset)pLayer.FeatureClass;
                IFeatureClassName pOutFeatureClassName = new FeatureClassName() as IFeatureClassName;
                IDatasetName pOutDatasetName = (IDatasetName)pOutFeatureClassName;
                IWorkspaceName pWSName = new WorkspaceName() as IWorkspaceName;
                pWSName.PathName = _settings.WorkingfolderParent;
                pWSName.WorkspaceFactoryProgID = "esriDataSourcesFile.shapefileworkspacefactory.1";
                pOutDatasetName.WorkspaceName = pWSName;
                pOutDatasetName.Name = strLayerName;

                IExportOperation pExportOp = new ExportOperation() as IExportOperation;
                // With no query filter and no selection set, the whole feature class is exported.
                pExportOp.ExportFeatureClass((IDatasetName)pInDS.FullName, null, null, null, pOutFeatureClassName, 0);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at Copy_FeatureData_toWorkfolder: " + strLayerName + ". " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Copy_FeatureData_toWorkfolder: " + strLayerName + ". " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Copies the soil layer into the result folder and joins the soil table (already there) to
        /// it on the given fields. strSoilResultName gets the name of the joined shapefile; it stays
        /// as it was when a step fails.
        /// </summary>
        private void Copy_SoilFeatureData_toWorkfolder(string strSoilData, string strSoilTable, string strLayerField, string strTableField, ref string strSoilResultName)
        {
            try
            {
                // A false return has either already been reported or means the layer is not in the
                // map. In both cases strSoilResultName keeps its old value.
                if (!Copy_FeatureData_toWorkfolder(strSoilData))
                    return;

                // The layer and the table are reopened from the result folder, so the join works
                // on the copies rather than on the map's sources.
                IFeatureLayer pSoilLayer = SitingToolUtilities.GetFeatureLayer(_settings.WorkingfolderParent, strSoilData);
                IStandaloneTable pSoilTable = SitingToolUtilities.GetDataTable(_settings.WorkingfolderParent, strSoilTable);
                ITable pLayerTable = ((IDisplayTable)pSoilLayer).DisplayTable;
                ITable pTable = ((IDisplayTable)pSoilTable).DisplayTable;
                // Create_Join returns the name of the joined shapefile, which the caller reads
                // back through the ref parameter.
                strSoilResultName = RasterUtilities.Create_Join(pSoilLayer, pLayerTable, strLayerField, pTable, strTableField, _settings);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at Copy_SoilFeatureData_toWorkfolder: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Copy_SoilFeatureData_toWorkfolder: " + ex.Message);
            }
        }

        /// <summary>Adds a field of the given name and type to the layer's feature class.</summary>
        private static void AddField(IFeatureClass pFeatureClass, string strName, esriFieldType pType, int iLength)
        {
            IField pField = new FieldClass();
            IFieldEdit pFieldEdit = (IFieldEdit)pField;
            pFieldEdit.Name_2 = strName;
            pFieldEdit.Type_2 = pType;
            // The length matters for text fields. Callers here pass 4 for small integers and 50
            // for the practice name.
            pFieldEdit.Length_2 = iLength;
            // Any error propagates to the caller; each caller in this file runs this inside its
            // own try block.
            pFeatureClass.AddField(pField);
        }

        /// <summary>
        /// Adds strWeightField to the soil layer: each feature's weight for its soil group
        /// (strField) from DC_HG_Weight, for example "A:8;B:4", when the weights are on; 0
        /// otherwise and for groups the weights do not name.
        /// </summary>
        private void addWeightCriteriaColumnDC_HG(IFeatureLayer pFeatureLayer, string strField, string strWeightField, BMPobj oBMP)
        {
            try
            {
                System.Collections.Generic.Dictionary<string, int> weights = new System.Collections.Generic.Dictionary<string, int>();
                // When the weights are off or empty, the dictionary stays empty and every feature
                // gets 0.
                if (oBMP.DC_HG_Weight_State == "1" && !string.IsNullOrEmpty(oBMP.DC_HG_Weight))
                {
                    foreach (string strPair in oBMP.DC_HG_Weight.Split(';'))
                    {
                        // Each piece must be key:value. For a piece without a colon, pair[1]
                        // throws, and the catch below reports it before any field has been added.
                        string[] pair = strPair.Split(':');
                        // Keys are trimmed and upper-cased, so " b " matches a feature value "B".
                        // A repeated group keeps its last weight, and values must parse as
                        // integers.
                        weights[pair[0].Trim().ToUpper()] = Convert.ToInt32(pair[1]);
                    }
                }

                IFeatureClass pFeatureClass = pFeatureLayer.FeatureClass;
                AddField(pFeatureClass, strWeightField, esriFieldType.esriFieldTypeSmallInteger, 4);
                int iField = pFeatureClass.FindField(strField);
                int iWeight = pFeatureClass.FindField(strWeightField);
                // Recycling is off, so each NextFeature returns its own object for the edit and
                // UpdateFeature.
                IFeatureCursor pCursor = pFeatureClass.Update(null, false);
                IFeature pFeature = pCursor.NextFeature();
                while (pFeature != null)
                {
                    int iValue;
                    // TryGetValue leaves iValue at 0 for a group not in the weights. With
                    // "A:8;B:4", "b" gives 4 and "C" gives 0. A null value converts to an empty
                    // string and also gets 0.
                    weights.TryGetValue(Convert.ToString(pFeature.get_Value(iField)).Trim().ToUpper(), out iValue);
                    pFeature.set_Value(iWeight, iValue);
                    pCursor.UpdateFeature(pFeature);
                    pFeature = pCursor.NextFeature();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at addWeightCriteriaColumnDC_HG: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at addWeightCriteriaColumnDC_HG: " + ex.Message);
            }
        }

        /// <summary>
        /// Renames a field the way a shapefile allows: a new field of the same type takes the old
        /// one's values, and the old field is deleted.
        /// </summary>
        private void updateColumnName(IFeatureLayer pFeatureLayer, string strOldName, string strNewName)
        {
            try
            {
                IFeatureClass pFeatureClass = pFeatureLayer.FeatureClass;
                // strOldName must exist. Otherwise FindField returns -1, get_Field fails, and the
                // catch reports it.
                IField pOldField = pFeatureClass.Fields.get_Field(pFeatureClass.FindField(strOldName));
                // The new field has the same type and length as the old one, so the copied values
                // fit.
                AddField(pFeatureClass, strNewName, pOldField.Type, pOldField.Length);
                // Both indexes are read after the new field is added.
                int iOld = pFeatureClass.FindField(strOldName);
                int iNew = pFeatureClass.FindField(strNewName);
                IFeatureCursor pCursor = pFeatureClass.Update(null, false);
                IFeature pFeature = pCursor.NextFeature();
                while (pFeature != null)
                {
                    pFeature.set_Value(iNew, pFeature.get_Value(iOld));
                    pCursor.UpdateFeature(pFeature);
                    pFeature = pCursor.NextFeature();
                }
                // The old field is deleted only after every value has been copied. Its index is
                // looked up again by name just before the delete.
                pFeatureClass.DeleteField(pFeatureClass.Fields.get_Field(pFeatureClass.FindField(strOldName)));
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at updateColumnName: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at updateColumnName: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds the field strWeightField to the result: the sum of the named weight fields that the
        /// layer holds (a missing field or an empty value counts 0).
        /// </summary>
        private void summarizeWeights(IFeatureLayer pFeatureLayer, string[] pArrayFilterFld)
        {
            try
            {
                IFeatureClass pFeatureClass = pFeatureLayer.FeatureClass;
                AddField(pFeatureClass, strWeightField, esriFieldType.esriFieldTypeSmallInteger, 4);
                int iWeight = pFeatureClass.FindField(strWeightField);
                // Names the layer lacks (FindField gives -1) are dropped here, so they add nothing
                // to any sum.
                int[] fields = pArrayFilterFld.Select(f => pFeatureClass.FindField(f)).Where(i => i >= 0).ToArray();
                IFeatureCursor pCursor = pFeatureClass.Update(null, false);
                IFeature pFeature = pCursor.NextFeature();
                while (pFeature != null)
                {
                    int iSum = 0;
                    foreach (int i in fields)
                    {
                        object value = pFeature.get_Value(i);
                        // Empty values count as 0. For example, fields holding 3, null and 2 give
                        // 5.
                        if (!(value is DBNull))
                            iSum += Convert.ToInt32(value);
                    }
                    pFeature.set_Value(iWeight, iSum);
                    pCursor.UpdateFeature(pFeature);
                    pFeature = pCursor.NextFeature();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at summarizeWeights: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at summarizeWeights: " + ex.Message);
            }
        }

        /// <summary>
        /// Writes the practice's result to the result folder under the layer's name, with only the
        /// practice's name (Resource.BMP, from strResult) and the summed weight as attributes, and
        /// puts it in the map in place of the last intersect layer, whose dataset is deleted.
        /// Returns the new layer, or null after an error.
        /// </summary>
        private IFeatureLayer Clean_Layer(IFeatureLayer pFeatureLayer)
        {
            IMxDocument pDoc = (IMxDocument)m_application.Document;
            IMap pMap = pDoc.FocusMap;
            IFeatureLayer pCleanLayer = null;
            try
            {
                // The new shapefile takes the layer's display name. The dataset the layer came
                // from, under its own name, is deleted once the layer leaves the map.
                string strName = pFeatureLayer.Name;
                IDataset pDataset = (IDataset)pFeatureLayer.FeatureClass;
                string strSource = pDataset.Name;
                pDataset.Copy(strName, SitingToolUtilities.GetWorkspace(_settings.WorkingfolderParent));
                // The layer is removed from the map before its dataset is deleted.
                pMap.DeleteLayer(pFeatureLayer);
                SitingToolUtilities.Delete_Dataset_ST(_settings.WorkingfolderParent, strSource);

                IFeatureClass pFeatureClass = SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strName);
                AddField(pFeatureClass, Resource.BMP, esriFieldType.esriFieldTypeString, 50);
                // Fields are walked from the end, so deleting one does not shift the indexes still
                // to visit. The OID and geometry fields stay, because a shapefile needs them.
                for (int i = pFeatureClass.Fields.FieldCount - 1; i >= 0; i--)
                {
                    IField pField = pFeatureClass.Fields.get_Field(i);
                    if (pField.Type != esriFieldType.esriFieldTypeOID && pField.Type != esriFieldType.esriFieldTypeGeometry && pField.Name != Resource.BMP && pField.Name != strWeightField)
                        pFeatureClass.DeleteField(pField);
                }

                int iBMP = pFeatureClass.FindField(Resource.BMP);
                IFeatureCursor pCursor = pFeatureClass.Update(null, false);
                IFeature pFeature = pCursor.NextFeature();
                while (pFeature != null)
                {
                    // Every feature gets strResult, the practice's layer-name form, for example
                    // "GreenRoof".
                    pFeature.set_Value(iBMP, strResult);
                    pCursor.UpdateFeature(pFeature);
                    pFeature = pCursor.NextFeature();
                }

                // A new layer is built on the reopened class, so the map shows the trimmed copy.
                pCleanLayer = new FeatureLayer();
                pCleanLayer.FeatureClass = pFeatureClass;
                pCleanLayer.Name = strName;
                pCleanLayer.Visible = true;
                pMap.AddLayer(pCleanLayer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at Clean_Layer: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Clean_Layer: " + ex.Message);
            }
            // null when any step threw; by then the old layer may already be gone from the map.
            return pCleanLayer;
        }

        /// <summary>The practice whose criteria the controls show.</summary>
        private string strShownBMP;

        /// <summary>
        /// The checks are enabled by the inputs the settings hold, and the first selected practice
        /// is shown.
        /// </summary>
        private void FrmBMPSitingCriteria_Load(object sender, EventArgs e)
        {
            try
            {
                // DA and DS both need the DEM. A check whose input is missing stays disabled but
                // still shows the state stored in the criteria.
                chkDA.Enabled = !string.IsNullOrEmpty(_settings.DEMdata);
                chkDS.Enabled = !string.IsNullOrEmpty(_settings.DEMdata);
                chkIMP.Enabled = !string.IsNullOrEmpty(_settings.Imperviousdata);
                chkHG.Enabled = !string.IsNullOrEmpty(_settings.Soildata);
                chkWT.Enabled = !string.IsNullOrEmpty(_settings.WTdata);
                chkRB.Enabled = !string.IsNullOrEmpty(_settings.Roaddata);
                chkSB.Enabled = !string.IsNullOrEmpty(_settings.Streamdata);
                chkBB.Enabled = !string.IsNullOrEmpty(_settings.Landusedata);
                chkLO.Enabled = !string.IsNullOrEmpty(_settings.Landownerdata);
                chkRLU.Enabled = !string.IsNullOrEmpty(_settings.RasterLanduseData);

                // The combo box lists the selected practices in their selection order.
                cmbBMPType.Items.Clear();
                foreach (string strBMP in _selectedBMPType.SelectedBMP)
                    cmbBMPType.Items.Add(strBMP);
                // Selecting raises SelectedIndexChanged, which shows the practice.
                if (cmbBMPType.Items.Count > 0)
                    cmbBMPType.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at FrmBMPSitingCriteria_Load: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at FrmBMPSitingCriteria_Load: " + ex.Message);
            }
        }

        /// <summary>
        /// Keeps the edits of the practice being left in its BMPobj (in memory only; Save writes
        /// the file) and shows the chosen one.
        /// </summary>
        private void cmbBMPType_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Stored under the old name before strShownBMP changes. In the other order, the
                // edits would land on the newly chosen practice.
                Store_Criteria(strShownBMP);
                strShownBMP = Convert.ToString(cmbBMPType.SelectedItem);
                Show_Criteria(strShownBMP);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at cmbBMPType_SelectedIndexChanged: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at cmbBMPType_SelectedIndexChanged: " + ex.Message);
            }
        }

        /// <summary>Fills the controls from the practice's criteria.</summary>
        private void Show_Criteria(string strBMPType)
        {
            // strBMPType must name a practice in the criteria. Unlike Store_Criteria, this method
            // has no null test.
            BMPobj oBMP = _bMPCriteria.GetOneBMP(strBMPType);
            // Only "1" counts as on. Any other stored value shows as unchecked, and Store_Criteria
            // will later write it back as "0".
            chkDA.Checked = oBMP.DC_DA_State == "1";
            chkDS.Checked = oBMP.DC_DS_State == "1";
            chkIMP.Checked = oBMP.DC_IMP_State == "1";
            chkHG.Checked = oBMP.DC_HG_State == "1";
            chkWT.Checked = oBMP.DC_WT_State == "1";
            chkRB.Checked = oBMP.DC_RB_State == "1";
            chkSB.Checked = oBMP.DC_SB_State == "1";
            chkBB.Checked = oBMP.DC_BB_State == "1";
            chkLO.Checked = oBMP.DC_LO_State == "1";
            chkRLU.Checked = oBMP.DC_RLU_State == "1";

            // The text boxes take the expressions as stored, unchecked; Check_Criteria validates
            // them on save.
            txtDC_DA.Text = oBMP.DC_DA;
            txtDC_DS.Text = oBMP.DC_DS;
            txtDC_IMP.Text = oBMP.DC_IMP;
            txtDC_HG.Text = oBMP.DC_HG;
            txtDC_WT.Text = oBMP.DC_WT;
            txtDC_RB.Text = oBMP.DC_RB;
            txtDC_SB.Text = oBMP.DC_SB;
            txtDC_BB.Text = oBMP.DC_BB;
            // An index that is not in the list shows no ownership; Store_Criteria then keeps it,
            // and Check_Criteria reports it.
            int iLO;
            cmbDC_LO.SelectedIndex = int.TryParse(oBMP.DC_LO, out iLO) && iLO >= 0 && iLO < cmbDC_LO.Items.Count ? iLO : -1;

            // Stored weights show the link, otherwise the button that opens the weights, so
            // exactly one of each pair is visible.
            CriteriaStored_DS_Visible = oBMP.DC_DS_Weight_State == "1";
            OpenCriteriaWeight_DS_Visible = oBMP.DC_DS_Weight_State != "1";
            CriteriaStored_HG_Visible = oBMP.DC_HG_Weight_State == "1";
            OpenCriteriaWeight_HG_Visible = oBMP.DC_HG_Weight_State != "1";
        }

        /// <summary>
        /// Writes the controls into the practice's BMPobj. Does nothing when no practice of that
        /// name is in the criteria (before the first one is shown).
        /// </summary>
        private void Store_Criteria(string strBMPType)
        {
            BMPobj oBMP = _bMPCriteria.GetOneBMP(strBMPType);
            if (oBMP == null)
                return;
            // States are written as "1" or "0", the values that Show_Criteria,
            // ComputeProgressCount and Check_Criteria test against.
            oBMP.DC_DA_State = chkDA.Checked ? "1" : "0";
            oBMP.DC_DS_State = chkDS.Checked ? "1" : "0";
            oBMP.DC_IMP_State = chkIMP.Checked ? "1" : "0";
            oBMP.DC_HG_State = chkHG.Checked ? "1" : "0";
            oBMP.DC_WT_State = chkWT.Checked ? "1" : "0";
            oBMP.DC_RB_State = chkRB.Checked ? "1" : "0";
            oBMP.DC_SB_State = chkSB.Checked ? "1" : "0";
            oBMP.DC_BB_State = chkBB.Checked ? "1" : "0";
            oBMP.DC_LO_State = chkLO.Checked ? "1" : "0";
            oBMP.DC_RLU_State = chkRLU.Checked ? "1" : "0";

            // Text is stored as typed, including empty text. Check_Criteria rejects empty values
            // only for criteria that are on.
            oBMP.DC_DA = txtDC_DA.Text;
            oBMP.DC_DS = txtDC_DS.Text;
            oBMP.DC_IMP = txtDC_IMP.Text;
            oBMP.DC_HG = txtDC_HG.Text;
            oBMP.DC_WT = txtDC_WT.Text;
            oBMP.DC_RB = txtDC_RB.Text;
            oBMP.DC_SB = txtDC_SB.Text;
            oBMP.DC_BB = txtDC_BB.Text;
            // The index is stored as text; for example, the third item becomes "2".
            if (cmbDC_LO.SelectedIndex >= 0)
                oBMP.DC_LO = Convert.ToString(cmbDC_LO.SelectedIndex);
        }

        /// <summary>
        /// Checks the values of the practice's criteria that are on, in the forms the run reads
        /// them: "&gt;n" or "&lt;n", for the buffers also a band "a-b"; for HG a soil group or a
        /// range of groups such as "A-D"; for LO an index of cmbDC_LO's items. The first bad value
        /// is reported.
        /// </summary>
        private bool Check_Criteria(string strBMPType)
        {
            try
            {
                BMPobj oBMP = _bMPCriteria.GetOneBMP(strBMPType);
                // names, states, values and canBeRange run in parallel. Only the three buffers may
                // be a band such as "50-200".
                string[] names = { "drainage area", "slope", "impervious", "water table depth", "road buffer", "stream buffer", "building buffer" };
                string[] states = { oBMP.DC_DA_State, oBMP.DC_DS_State, oBMP.DC_IMP_State, oBMP.DC_WT_State, oBMP.DC_RB_State, oBMP.DC_SB_State, oBMP.DC_BB_State };
                string[] values = { oBMP.DC_DA, oBMP.DC_DS, oBMP.DC_IMP, oBMP.DC_WT, oBMP.DC_RB, oBMP.DC_SB, oBMP.DC_BB };
                bool[] canBeRange = { false, false, false, false, true, true, true };
                for (int i = 0; i < states.Length; i++)
                {
                    // An empty or badly formed value fails only when its criterion is on.
                    if (states[i] == "1" && (string.IsNullOrEmpty(values[i]) || !Check_Expression(values[i], canBeRange[i])))
                        return Refuse_Criterion(strBMPType, names[i], values[i]);
                }

                // Get_Soil_Groups matches capital letters only, and a range whose end comes before
                // its start would run on to Z.
                string strHG = oBMP.DC_HG ?? "";
                // The regex test comes first, so an empty value never reaches the indexing.
                // Examples: "B" and "B-D" pass; "D-B" fails because 'B' < 'D'; "b" and "AB" fail
                // the pattern.
                if (oBMP.DC_HG_State == "1" && (!System.Text.RegularExpressions.Regex.IsMatch(strHG, @"^[A-Z](-[A-Z])?\z") || strHG[strHG.Length - 1] < strHG[0]))
                    return Refuse_Criterion(strBMPType, "hydrologic soil group", oBMP.DC_HG);

                int iLO;
                // The same index rule as Show_Criteria. With four ownership items, "0" to "3"
                // pass, while "4" and "x" fail.
                if (oBMP.DC_LO_State == "1" && !(int.TryParse(oBMP.DC_LO, out iLO) && iLO >= 0 && iLO < cmbDC_LO.Items.Count))
                    return Refuse_Criterion(strBMPType, "land ownership", oBMP.DC_LO);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at Check_Criteria: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Check_Criteria: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Shows which criterion and value failed and returns false, so a caller can return the
        /// result directly.
        /// </summary>
        private bool Refuse_Criterion(string strBMPType, string strCriterion, string strValue)
        {
            MessageBox.Show(this, "The " + strCriterion + " criterion of " + strBMPType + " is not valid: \"" + strValue + "\".", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        /// <summary>
        /// Saves every practice's criteria, with the edits of the shown one, once the shown one's
        /// values pass the check.
        /// </summary>
        private void cmdSave_Click(object sender, EventArgs e)
        {
            try
            {
                Store_Criteria(strShownBMP);
                // Only the shown practice is checked; the others are saved as they were last
                // stored.
                if (!Check_Criteria(strShownBMP))
                    return;
                // Writes every practice in _bMPCriteria to the criteria file, not only the shown
                // one.
                _bMPCriteria.SaveBMPCriteria(_bMPCriteria.SitingToolCriteriaFile);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at cmdSave_Click: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at cmdSave_Click: " + ex.Message);
            }
        }

        /// <summary>
        /// Closes without storing or saving. Edits to the shown practice since the last switch,
        /// save or run stay out of its BMPobj.
        /// </summary>
        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// This link and the button below stand for the slope weights; Show_Criteria shows one or
        /// the other according to DC_DS_Weight_State.
        /// </summary>
        public bool CriteriaStored_DS_Visible
        {
            get { return lnkCriteriaStored_DS.Visible; }
            set { lnkCriteriaStored_DS.Visible = value; }
        }

        public bool OpenCriteriaWeight_DS_Visible
        {
            get { return cmdOpenCriteriaWeight_DS.Visible; }
            set { cmdOpenCriteriaWeight_DS.Visible = value; }
        }

        /// <summary>
        /// The same pair for the soil group weights, chosen by DC_HG_Weight_State.
        /// </summary>
        public bool CriteriaStored_HG_Visible
        {
            get { return lnkCriteriaStored_HG.Visible; }
            set { lnkCriteriaStored_HG.Visible = value; }
        }

        public bool OpenCriteriaWeight_HG_Visible
        {
            get { return cmdOpenCriteriaWeight_HG.Visible; }
            set { cmdOpenCriteriaWeight_HG.Visible = value; }
        }

        /// <summary>
        /// The button and the link open the same dialog; false selects the slope weights.
        /// </summary>
        private void cmdOpenCriteriaWeight_DS_Click(object sender, EventArgs e)
        {
            Open_Criteria_Weight(false);
        }

        private void lnkCriteriaStored_DS_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Open_Criteria_Weight(false);
        }

        /// <summary>
        /// true selects the soil group weights.
        /// </summary>
        private void cmdOpenCriteriaWeight_HG_Click(object sender, EventArgs e)
        {
            Open_Criteria_Weight(true);
        }

        private void lnkCriteriaStored_HG_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Open_Criteria_Weight(true);
        }

        /// <summary>
        /// Opens the slope (bIsHSG false) or soil group weights of the shown practice. The dialog
        /// writes them into the practice's BMPobj and sets the link and button shown here.
        /// </summary>
        private void Open_Criteria_Weight(bool bIsHSG)
        {
            try
            {
                // The using block disposes the dialog once the modal ShowDialog call returns.
                using (FrmWeightCriteria frmWeightCriteria = new FrmWeightCriteria(this))
                {
                    frmWeightCriteria.IsHSG = bIsHSG;
                    // The dialog gets the practice's name and the criteria object, so it edits
                    // that practice's BMPobj rather than the controls.
                    frmWeightCriteria.BMPType = strShownBMP;
                    frmWeightCriteria.BMPCriteria = _bMPCriteria;
                    frmWeightCriteria.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error at Open_Criteria_Weight: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at Open_Criteria_Weight: " + ex.Message);
            }
        }

        /// <summary>
        /// Exports the layer's selected features into the result folder as strExportName, or as a
        /// free variant of that name when it is taken. It can then dissolve the export under the
        /// same name, and it returns the opened result. An export error is shown and logged, and
        /// the steps after it still run. A failure in the second stage returns null.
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

                // The layer's current selection limits what is exported.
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



                // An existing shapefile of that name is kept. The export goes to
                // Get_Available_name's result instead, for example "Soil_1", and strExportName
                // carries that name from here on.
                pPrjShapeFeatureClass = SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strExportName);
                if (pPrjShapeFeatureClass != null)
                {
                    strExportName = Get_Available_name(strExportName);
                }

                pOutFeatureClassName.FeatureType = esriFeatureType.esriFTSimple;
                pOutFeatureClassName.ShapeType = esriGeometryType.esriGeometryAny;
                pOutFeatureClassName.ShapeFieldName = "Shape";
                pOutFeatureClassDatasetName.Name = strExportName;

               
                try
                {
                    pExportOp = new ExportOperation() as IExportOperation;

                    pInDSName = (IDatasetName)pInFCName;

                    pExportOp.ExportFeatureClass(pInDSName, null, pSelectionSet, null, pOutFeatureClassName, 0);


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


                        pDis.in_features = _settings.WorkingfolderParent + "\\" + strExportName + Resource.ShapeFileExt;
                        // The dissolve writes beside the export under name + Dis + "_" + run
                        // number + "_" + createdSoilCount; for run 3 with count 2, that is "Soil"
                        // + Dis + "_3_2". The undissolved export is then deleted and the dissolved
                        // one renamed to strExportName, so callers see a single name.
                        pDis.out_feature_class = _settings.WorkingfolderParent + "\\" + strExportName + Resource.Dis + "_" + Convert.ToString(SitingToolGlobal.appCount) + "_" + Convert.ToString(SitingToolGlobal.createdSoilCount) + Resource.ShapeFileExt;
                        pDis.multi_part = Resource.multiPART;
                        gp.Execute(pDis, null);

                        pDataset =(IDataset) SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strExportName);
                        if (pDataset.CanDelete())
                            pDataset.Delete();

                        pDataset = (IDataset)SitingToolUtilities.OpenShapeFile(_settings.WorkingfolderParent, strExportName + Resource.Dis+"_"+ SitingToolGlobal.appCount + "_" + SitingToolGlobal.createdSoilCount);
                        if (pDataset.CanRename())
                            pDataset.Rename(strExportName);

                         // A layer of the dissolved name, if one was added to the map, is removed.
                         pSourceLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strExportName + Resource.Dis + "_" + SitingToolGlobal.appCount + "_" + SitingToolGlobal.createdSoilCount , pMap);

                        if (pSourceLayer != null)
                            pMap.DeleteLayer(pSourceLayer);

                    }

                    // Opens whatever now carries strExportName.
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
                    // Releases the COM objects used here, whether or not a step failed.
                    if (pExportOp != null)
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pExportOp);

                    if (pFeatureClass != null)
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFeatureClass);

                    if (pPrjShapeFeatureClass != null)
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pPrjShapeFeatureClass);

                    if (pOutFeatureClassName != null)
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOutFeatureClassName);

                    if (pInDSName != null)
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInDSName);

                    if (pInFCName != null)
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pInFCName);

                    if (pSourceLayer != null)
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pSourceLayer);

                    if (pOutFeatureClassDatasetName != null)
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pOutFeatureClassDatasetName);

                    if (pWSName != null)
                        ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pWSName);


                }

                return pReturn;
        }

        /// <summary>
        /// Copies the shapefile strSourceName in the result folder to strExportName and deletes
        /// from the copy the features matching whereClause. It can then dissolve the copy under the
        /// same name. Returns the opened copy, or null after an error, which is shown and logged.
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
                    // With OverwriteOutput on, an earlier output of that name is replaced rather
                    // than failing the tool.
                    pCopy.out_data = Settings.WorkingfolderParent + "\\" + strExportName;                                        



                    gp.Execute(pCopy, null);

                    //Make Feature Layer
                    ESRI.ArcGIS.DataManagementTools.MakeFeatureLayer pMakeFeLayer = new ESRI.ArcGIS.DataManagementTools.MakeFeatureLayer();
                    pMakeFeLayer.in_features = Settings.WorkingfolderParent + "\\" + strExportName + Resource.ShapeFileExt;
                    pMakeFeLayer.out_layer = Resource.TempLayer;
                    // The layer holds only the matching features, so that Delete Features, which
                    // takes every feature of a layer without a selection, deletes none when none match.
                    pMakeFeLayer.where_clause = whereClause;
                    gp.Execute(pMakeFeLayer, null);                     


                    // Selects the same matching features on the temporary layer, so Delete
                    // Features acts on that selection.
                    ESRI.ArcGIS.DataManagementTools.SelectLayerByAttribute pSelLByAttribute = new ESRI.ArcGIS.DataManagementTools.SelectLayerByAttribute();

                    pSelLByAttribute.in_layer_or_view = Resource.TempLayer;
                    pSelLByAttribute.out_layer_or_view = strExportName;

                    pSelLByAttribute.where_clause = whereClause;

                    gp.Execute(pSelLByAttribute, null);


                    ESRI.ArcGIS.DataManagementTools.DeleteFeatures pDeleteFeatures = new ESRI.ArcGIS.DataManagementTools.DeleteFeatures();
                    pDeleteFeatures.in_features = Resource.TempLayer;
                    // Deletes the matching features from the copy; those not matching whereClause
                    // remain. For example, "SLOPE > 15" leaves features with SLOPE of 15 or less,
                    // or with a null SLOPE.
                    gp.Execute(pDeleteFeatures, null);

                    // The temporary layer goes from the map, so that it holds no lock on the copy
                    // that the dissolve below deletes and renames.
                    pSourceLayer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(Resource.TempLayer, pMap);
                    if (pSourceLayer != null)
                        pMap.DeleteLayer(pSourceLayer);


                    if (pDissolve)
                    {

       
                        ESRI.ArcGIS.DataManagementTools.Dissolve pDis = new ESRI.ArcGIS.DataManagementTools.Dissolve();

                        pDis.in_features = _settings.WorkingfolderParent + "\\" + strExportName + Resource.ShapeFileExt;
                        // The same dissolve, delete and rename as in Get_ExportedShapefile,
                        // reusing gp, so the result keeps strExportName.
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

                    // Stays null when any tool above threw.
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
        /// Returns strName when no feature class of that name is in the result folder; otherwise
        /// the first free strName_1, strName_2, and so on. Returns null after an error.
        /// </summary>
        private string Get_Available_name(string strName)
        {
            string strReturn = null;


            string strCandidate = strName;
            int i = 0;
            try
            {


                IWorkspaceFactory workspaceFactory = new ESRI.ArcGIS.DataSourcesFile.ShapefileWorkspaceFactory() as IWorkspaceFactory;
                IPropertySet propertySet = null;

                // Load the specified workspace property set.
                propertySet = new PropertySetClass();
                // The shapefile workspace opened here is the result folder itself.
                propertySet.SetProperty("DATABASE", _settings.WorkingfolderParent);

                IFeatureWorkspace pShapefileWS;
                pShapefileWS = workspaceFactory.Open(propertySet, 0) as IFeatureWorkspace;

                IWorkspace2 pws2 = pShapefileWS as IWorkspace2;


                // Example: with Soil and Soil_1 present, the loop tries Soil, Soil_1 and Soil_2,
                // and returns Soil_2.
                while (pws2.get_NameExists(esriDatasetType.esriDTFeatureClass, strCandidate))
                {
                    i++;

                    strCandidate = strName + "_" + i;
                }

                strReturn = strCandidate;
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
        /// Copies the slope and flow datasets, opened as shapefiles from the cache folder, into the
        /// result folder under the same names. Copies already there are deleted first. Errors are
        /// shown and logged.
        /// </summary>
        private void Copy_from_Cache()
        {

            IFeatureClass pSlRaster = null, pFlRaster = null;


            IDataset pDataset = null;

            try
            {
                //Source Model files
                pSlRaster = SitingToolUtilities.OpenShapeFile(_settings.Rasterfolder, Resource.SLOPERas);
                pFlRaster = SitingToolUtilities.OpenShapeFile(_settings.Rasterfolder, Resource.FLOWRas);

                // try Delete first
         
                    RasterUtilities.Delete_Dataset_ST(_settings.WorkingfolderParent, Resource.SLOPERas);

                    // Deleting before copying means Copy does not meet an existing name. A dataset
                    // missing from the cache still has its old copy in the result folder deleted.
                    RasterUtilities.Delete_Dataset_ST(_settings.WorkingfolderParent, Resource.FLOWRas);

                 IWorkspace pWorkspace = SitingToolUtilities.GetWorkspace(_settings.WorkingfolderParent);

                if (pSlRaster != null)
                {
                    pDataset = (IDataset)pSlRaster;

                    // When CanCopy is false, the dataset is skipped without a message.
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
                // The opened classes and the last dataset reference are released whether or not a
                // step failed.
                if (pSlRaster != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pSlRaster);

                if (pFlRaster != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pFlRaster);

                if (pDataset != null)
                    ESRI.ArcGIS.ADF.ComReleaser.ReleaseCOMObject(pDataset);



            }

        }


        /// <summary>
        /// Exports the whole table into pWkspace's folder under pTableName, through a shapefile
        /// workspace. Errors are shown and logged and not passed on.
        /// </summary>
        private void Copy_Table_Data(ITable pTable, string pTableName, IWorkspace pWkspace)
        {
        
            IDataset pDataset = (IDataset)pTable;
            
            
            // Input and output are given to ExportTable as dataset names, not as open tables.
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
                pWsName.WorkspaceFactoryProgID = "esriDataSourcesFile.shapefileworkspacefactory.1";

                //Set workspace name property for output dataset.
                pOutDSName.WorkspaceName = pWsName;



                IExportOperation pExportOp = new ExportOperation() as IExportOperation;

                // With no filter and no selection, all rows are exported.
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
        /// Converts a buffer expression in feet into whole map-unit distances and passes them to
        /// CreateSingleBufferFeature with the workspace and input layer name. "&gt;n" gives (n,
        /// -1), "&lt;n" gives (-1, n), "a-b" gives (a, b), and an expression with none of these
        /// symbols gives (0, 0).
        /// </summary>
        private void PrepareBufferFeature(string strExp,string strWorkspace,string InFlayerName)
        {
             int iDistanceValue = 0, iSecondDistanceValue = 0;
             double dfactor = 0;

            IMxDocument pDoc = (IMxDocument)m_application.Document;
            IMap pMap = pDoc.FocusMap;

            // Map units per foot; see Get_Scale_Factor.
            dfactor = Get_Scale_Factor(pMap.MapUnits);

            if (strExp.Contains('>'))
            {

                // On a map in meters, ">100" gives 100 × 0.3048 = 30.48, converted to 30.
                // Convert.ToInt16 rounds to the nearest whole number, halves to even, and throws
                // OverflowException above 32767.
                iDistanceValue = Convert.ToInt16(Convert.ToDouble(strExp.Substring(strExp.IndexOf('>') + 1)) * dfactor);
               
                iSecondDistanceValue = -1;

            }

            if (strExp.Contains('<'))
            {

                iSecondDistanceValue = Convert.ToInt16(Convert.ToDouble(strExp.Substring(strExp.IndexOf('<') + 1)) * dfactor);
                
                iDistanceValue = -1;
            }

            // A band is tested last, so its values replace any set above. For example, "50-200" on
            // a map in meters gives 15.24 → 15 and 60.96 → 61.
            if (strExp.Contains('-'))
            {

                iDistanceValue = Convert.ToInt16(Convert.ToDouble(strExp.Substring(0, strExp.IndexOf('-'))) * dfactor);
                
                iSecondDistanceValue = Convert.ToInt16(Convert.ToDouble(strExp.Substring(strExp.IndexOf('-') + 1)) * dfactor);
            }
            // Any parsing or overflow error propagates to the caller, because this method has no
            // catch of its own.
            CreateSingleBufferFeature(iDistanceValue, iSecondDistanceValue, strWorkspace, InFlayerName);

        }

    }

  
}
