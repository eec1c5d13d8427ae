/*
 * Lets the user choose which focus-map layers and tables serve as each siting input. On load,
 * raster layers, feature layers and standalone tables fill three groups of combo boxes, and each
 * box opens with a blank entry at index 0. Then the names stored in Settings are selected. On
 * save, the chosen texts are copied back into that same Settings object and the file is written.
 * The checks then run in a fixed order, stopping at the first failure. The caller must set
 * ArcGISApplication and Settings before the form loads, because both handlers dereference them.
 */
using System;
using System.Windows.Forms;
using BMPSitingTool.Classes;
using BMPSitingTool.Common;
using BMPSitingTool.Utilities;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Framework;

namespace BMPSitingTool.Forms
{
    public partial class FrmDataManagement : Form
    {
        /// <summary>
        /// Picks, from the focus map's layers and tables, the data that serves as each input. An
        /// empty choice leaves the input unused. Save writes the settings file and checks the data;
        /// the form closes only when every check passes.
        /// </summary>
        public FrmDataManagement()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Holds the caller's object by reference. Save writes the chosen names into it, so the
        /// caller sees the changes even when a later check fails.
        /// </summary>
        SitingToolSettings _settings = null;
        /// <summary>
        /// Set-only. If it is still null at load, the error is caught and reported, and every list
        /// stays empty.
        /// </summary>
        IApplication m_application = null;

        public IApplication ArcGISApplication
        {
            set
            {
                m_application = value;
            }
        }
        /// <summary>
        /// Load reads every input name from this object, so it must be assigned before the form is
        /// shown.
        /// </summary>
        public SitingToolSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }

        private void FrmDataManagement_Load(object sender, EventArgs e)
        {
            try
            {
                IMap pMap = ((IMxDocument)m_application.Document).FocusMap;
                // Each array groups the boxes that list one kind of map item, so one layer name is
                // added to every box of its kind.
                ComboBox[] rasterLists = { cmbDEMdata, cmbRasterLanduseData, cmbImperviousdata };
                ComboBox[] featureLists = { cmbLandusedata, cmbRoaddata, cmbSoildata, cmbStreamdata, cmbWTdata, cmbLandownerdata };
                ComboBox[] tableLists = { cmbRasterLanduseTable, cmbSoilTable };

                // The blank entry is added before any names, so it stays at index 0, where
                // Select_Saved falls back.
                foreach (ComboBox cmb in rasterLists) cmb.Items.Add("");
                foreach (ComboBox cmb in featureLists) cmb.Items.Add("");
                foreach (ComboBox cmb in tableLists) cmb.Items.Add("");

                // Only layers that are raster or feature layers are listed; any other layer type
                // is added to no box.
                for (int i = 0; i < pMap.LayerCount; i++)
                {
                    ILayer pLayer = pMap.get_Layer(i);
                    if (pLayer is IRasterLayer)
                        foreach (ComboBox cmb in rasterLists) cmb.Items.Add(pLayer.Name);
                    else if (pLayer is IFeatureLayer)
                        foreach (ComboBox cmb in featureLists) cmb.Items.Add(pLayer.Name);
                }
                // This cast throws if the map does not expose standalone tables, and the catch
                // below then reports the error.
                IStandaloneTableCollection pTables = (IStandaloneTableCollection)pMap;
                for (int i = 0; i < pTables.StandaloneTableCount; i++)
                {
                    // The same table name goes to both table boxes, so a table could be chosen for
                    // both the land use and the soil table.
                    foreach (ComboBox cmb in tableLists) cmb.Items.Add(pTables.get_StandaloneTable(i).Name);
                }

                // Selection runs only after all items are added, because FindStringExact searches
                // only the items already present.
                Select_Saved(cmbDEMdata, _settings.DEMdata);
                Select_Saved(cmbLandusedata, _settings.Landusedata);
                Select_Saved(cmbRasterLanduseData, _settings.RasterLanduseData);
                Select_Saved(cmbRasterLanduseTable, _settings.RasterLanduseTable);
                Select_Saved(cmbRoaddata, _settings.Roaddata);
                Select_Saved(cmbSoildata, _settings.Soildata);
                Select_Saved(cmbSoilTable, _settings.SoilTable);
                Select_Saved(cmbStreamdata, _settings.Streamdata);
                Select_Saved(cmbImperviousdata, _settings.Imperviousdata);
                Select_Saved(cmbWTdata, _settings.WTdata);
                Select_Saved(cmbLandownerdata, _settings.Landownerdata);
                // Anything but "Meter" is taken as feet by Calculate_Slope.
                cmbZUnit.SelectedIndex = _settings.ZUnit == "Meter" ? 1 : 0;
            }
            catch (Exception ex)
            {
                // The error is shown and logged, and the form stays open with whatever was filled
                // before the failure.
                MessageBox.Show(this, "Error at FrmDataManagement_Load: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at FrmDataManagement_Load: " + ex.Message);
            }
        }

        /// <summary>Selects the saved name, or the empty entry when the map has no such layer or table.</summary>
        private void Select_Saved(ComboBox cmb, string strName)
        {
            // FindStringExact ignores case and returns the first match, or -1 when nothing
            // matches. For example, a saved "dem10" that is missing from the map gives -1, and
            // Math.Max turns that into 0, the blank entry.
            cmb.SelectedIndex = Math.Max(0, cmb.FindStringExact(strName));
        }

        /// <summary>
        /// The settings file is written before the checks, because ValidateDatasets_ST reads the
        /// settings back from it. Each check shows its own message.
        /// </summary>
        private void cmdSave_Click(object sender, EventArgs e)
        {
            try
            {
                IMap pMap = ((IMxDocument)m_application.Document).FocusMap;
                // An empty Text here records the input as unused.
                _settings.DEMdata = cmbDEMdata.Text;
                _settings.Landusedata = cmbLandusedata.Text;
                _settings.RasterLanduseData = cmbRasterLanduseData.Text;
                _settings.RasterLanduseTable = cmbRasterLanduseTable.Text;
                _settings.Roaddata = cmbRoaddata.Text;
                _settings.Soildata = cmbSoildata.Text;
                _settings.SoilTable = cmbSoilTable.Text;
                _settings.Streamdata = cmbStreamdata.Text;
                _settings.Imperviousdata = cmbImperviousdata.Text;
                _settings.WTdata = cmbWTdata.Text;
                _settings.Landownerdata = cmbLandownerdata.Text;
                // The display text itself is stored, so Load's test against "Meter" works only
                // while the item text is spelled that way.
                _settings.ZUnit = cmbZUnit.Text;
                // The file is written before any check, so a failed check still leaves the new
                // choices on disk.
                _settings.SaveSettings(_settings.SitingToolSettingsFile);

                // Each check shows its own message and returns false. The handler then returns,
                // and the dialog stays open for correction.
                if (!SitingToolUtilities.CheckDataPath_LayerName(m_application, _settings))
                    return;
                if (!SitingToolUtilities.CheckSelectedDataProjection(pMap, _settings))
                    return;
                // The run finds a raster by name, and with two of one name it would take the last.
                foreach (string strRaster in new string[] { _settings.DEMdata, _settings.RasterLanduseData, _settings.Imperviousdata })
                {
                    // Blank inputs are skipped, because an unused input has no layer to count.
                    if (strRaster != "" && SitingToolUtilities.GetInputRasterLayerCount(strRaster, pMap) > 1)
                    {
                        MessageBox.Show(this, "More than one raster layer is named \"" + strRaster + "\". Please give each raster layer its own name.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }
                if (!SitingToolUtilities.ValidateDatasets_ST(false, pMap, _settings))
                    return;
                // Runs only once every check has passed.
                SitingToolUtilities.SetDataDirectory_CatchFolder(m_application, _settings);

                // Closes the dialog.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Any exception, including one from writing the file, leaves DialogResult unset,
                // so the dialog stays open.
                MessageBox.Show(this, "Error at FrmDataManagement, cmdSave_Click: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at FrmDataManagement, cmdSave_Click: " + ex.Message);
            }
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            // This closes without writing anything. An earlier Save click may already have changed
            // the shared settings object and the file.
            this.Close();
        }
    }
}
