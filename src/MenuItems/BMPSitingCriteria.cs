/*
 * ArcMap command that opens the BMP siting criteria form once a BMP type selection exists. It is
 * enabled only while the file named by Resource.SelectedBMP and Resource.XMLFileExt exists in the
 * folder of the application path. A click checks that the map document was saved, loads or creates
 * the selection, and stops if it is empty. It then builds the form once, loads or creates the
 * settings file, loads and rewrites the criteria file, hands all three objects to the form and
 * shows it only if Spatial Analyst is available.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BMPSitingTool.Classes;
using BMPSitingTool.Common;
using BMPSitingTool.Forms;
using BMPSitingTool.Utilities;

namespace BMPSitingTool.MenuItems
{
    /// <summary>
    /// Summary description for BMPSitingCriteria.
    /// </summary>
    [Guid("44a9269b-9a2b-4113-9d7c-b3375bd6c694")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("BMPSitingTool.MenuItems.BMPSitingCriteria")]
    public sealed class BMPSitingCriteria : ESRI.ArcGIS.ADF.BaseClasses.BaseCommand
    {
        #region COM Registration Function(s)
        /// <summary>
        /// Runs when the assembly is registered for COM and adds the command to ArcMap's command
        /// category.
        /// </summary>
        [ComRegisterFunction]
        [ComVisible(false)]
        private static void RegisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComVisible(false)]
        [ComUnregisterFunction]
        private static void UnregisterFunction(Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces print literal braces, so the key ends in the GUID wrapped in
            // braces, as CLSID keys are named.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Register(regKey);
        }
        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Unregister(regKey);
        }

        #endregion
        #endregion

        /// <summary>
        /// Kept across clicks so that only one form exists while it is open; a disposed form is
        /// rebuilt.
        /// </summary>
        private FrmBMPSitingCriteria m_frmBMPSitingCriteria;
        private ESRI.ArcGIS.Framework.IApplication m_application;

        private SitingToolSettings _settings = null;
        private BMPCriteria _bMPCriteria = null;
        private SelectedBMPType _selectedBMPType = null;
        /// <summary>
        /// Command Constructor
        /// </summary>
        public BMPSitingCriteria()
        {
            base.m_category = "BMP Siting Criteria"; //localizable text 
            base.m_caption = "BMP Siting Criteria";  //localizable text 
            base.m_name = "BMPSitingCriteria";   //unique id, non-localizable (e.g. "MyCategory_ArcMapCommand")
            try
            {
                // Loads an embedded bitmap named after the class, here BMPSitingCriteria.bmp; if
                // it is missing, the exception is only traced and the command has no image.
                string bitmapResourceName = GetType().Name + ".bmp";
                base.m_bitmap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        public override void OnCreate(object hook)
        {
            // With no hook the method returns before storing anything, so m_application stays
            // null.
            if (hook == null)
                return;

            // The as cast gives null rather than throwing when the hook is not an IApplication.
            m_application = hook as ESRI.ArcGIS.Framework.IApplication;

            //Disable if it is not ArcMap
            if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        /// <summary>
        /// Overrides the base enabled state: only the file check below decides, even when OnCreate
        /// set m_enabled to false.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                string appPath = SitingToolUtilities.DefineApplicationPath_ST(m_application);
                // Looks in the folder part of appPath, not in appPath itself, for the selection
                // file.
                if (File.Exists(Path.GetDirectoryName(appPath) + "\\" + Resource.SelectedBMP + Resource.XMLFileExt))
                    return true;
                else
                    return false;
                
            }
        }

        public override void OnClick()
        {
            if (SitingToolUtilities.CheckMapDocumentSavedStatus_ST(m_application) == false) return;
            string appPath = SitingToolUtilities.DefineApplicationPath_ST(m_application);
            string logPath = appPath + Resource.LogFileName + Resource.XMLFileExt;
            // The selection object is built fresh on each click, so it reflects the file as it is
            // now.
            _selectedBMPType = new SelectedBMPType(appPath);
            if (File.Exists(_selectedBMPType.SelectBMPTypeFile))
            {
                _selectedBMPType.LoadSelectedBMPList(_selectedBMPType.SelectBMPTypeFile);
            }
            else
            {
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Select BMP types: Selected BMP Type file does not exist. A new Selected BMP Type file was created");
                // Writes the new object's list; if that list starts empty, a first click creates
                // the file and then stops at the check below.
                _selectedBMPType.SaveSelectedBMPList(_selectedBMPType.SelectBMPTypeFile);
            }

            if (_selectedBMPType.SelectedBMP.Count == 0)
            {
                MessageBox.Show("Please select at least one BMP type to proceed.", Resource.BMPSitingTitle,
                       MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // A form that is still open is left as it is: this click does not reload settings,
            // show it again or write the end log line.
            if ((m_frmBMPSitingCriteria == null) || (m_frmBMPSitingCriteria.IsDisposed == true))
            {
                m_frmBMPSitingCriteria = new FrmBMPSitingCriteria();
                m_frmBMPSitingCriteria.ArcGISApplication = m_application;

                //Set icon
                String bitmapResourceName = GetType().Name + ".bmp";
                System.Drawing.Bitmap tempBitMap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
                // GetHicon makes a separate icon handle, so the bitmap can be disposed before the
                // icon is built from that handle.
                IntPtr intPtr = tempBitMap.GetHicon();
                tempBitMap.Dispose();
                m_frmBMPSitingCriteria.Icon = System.Drawing.Icon.FromHandle(intPtr);

                try
                {

                    // load settings
                    _settings = new SitingToolSettings(appPath);
                    // The project log name is set before any logging, so every line below goes to
                    // the project's log rather than the default one from SitingToolBar.
                    SitingToolBar.LOGFILE = Logger.GenerateProjectLogFileName(logPath);
                    Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "Select BMP types: loading settings from " + _settings.SitingToolSettingsFile);
                    if (File.Exists(_settings.SitingToolSettingsFile))
                    {
                        _settings.LoadSettings(_settings.SitingToolSettingsFile);
                    }
                    else
                    {
                        Logger.WriteToLog(SitingToolBar.LOGFILE, "Select BMP types: settings file does not exist. A new settings Siting Tool settings file was created");
                        _settings.SaveSettings(_settings.SitingToolSettingsFile);
                    }
                    _settings.LogSettings();

                    // load Siting criteria object
                     _bMPCriteria = new BMPCriteria(appPath);
                    // Loading and then saving at once rewrites the criteria file from the loaded
                    // object.
                    _bMPCriteria.LoadBMPCriteria(_bMPCriteria.SitingToolCriteriaFile);
                    _bMPCriteria.SaveBMPCriteria(_bMPCriteria.SitingToolCriteriaFile);

                    // Settings, criteria and selection are handed over before the form is shown.
                    m_frmBMPSitingCriteria.BMPCriteria = _bMPCriteria;
                    m_frmBMPSitingCriteria.SelectedBMPType = _selectedBMPType;
                    m_frmBMPSitingCriteria.Settings = _settings;
                    CheckSpatialAnalyst check = new CheckSpatialAnalyst();
                    if (check.CheckSuccess())
                    {

                        if (m_frmBMPSitingCriteria.Visible == false)
                        {
                            // TopMost with the modeless Show keeps the form above ArcMap while
                            // ArcMap stays usable.
                            m_frmBMPSitingCriteria.TopMost = true;
                            m_frmBMPSitingCriteria.Show();
                        }
                    }
                    else
                    {
                        MessageBox.Show(
                            "Spatial analyst not exist.", Resource.BMPSitingTitle,
                            MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        // The form that was not shown goes, so that the next click checks again.
                        m_frmBMPSitingCriteria.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while loading is reported and logged, and the form that was not
                    // shown goes, so that the next click builds it again.
                    MessageBox.Show("Error at MenuItem: BMPSitingCriteria, OnClick: " + ex.Message,Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at MenuItem: BMPSitingCriteria, OnClick: " + ex.Message);
                    m_frmBMPSitingCriteria.Dispose();
                }
                
                // Written after both a successful load and a handled failure.
                Logger.WriteToLog(SitingToolBar.LOGFILE, "BMPSitingCriteria:  end ");
                
            }
        }
    }
}
