/*
 * ArcMap command that opens the data management form. OnCreate keeps the hosting application and
 * enables the command only under ArcMap. OnClick first requires the map document to be saved. It
 * then loads a fresh settings object from the file under the application path and passes the
 * application and settings to the form, which it shows modally. The COM register and unregister
 * functions add the class to the ArcMap commands category or remove it.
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
    /// Opens the data management form, where the map layers and tables that serve as each input and the DEM's z unit are chosen and saved to the settings file.
    /// </summary>
    [Guid("3e6f9342-af68-4708-88b2-9d169c3f5658")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("BMPSitingTool.MenuItems.DataManagement")]
    public sealed class DataManagement : ESRI.ArcGIS.ADF.BaseClasses.BaseCommand
    {
        #region COM Registration Function(s)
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
        private static void ArcGISCategoryRegistration(Type registerType)
        {
            // The doubled braces in the format produce literal braces, so the key ends in the
            // class GUID inside {...}, as a CLSID key does.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Register(regKey);
        }

        private static void ArcGISCategoryUnregistration(Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.MxCommands.Unregister(regKey);
        }

        #endregion
        #endregion

        /// <summary>
        /// Stays null until OnCreate receives a hook that is an IApplication. OnClick passes it to
        /// the form as is.
        /// </summary>
        private ESRI.ArcGIS.Framework.IApplication m_application;

        public DataManagement()
        {
            base.m_category = "BMP Siting Criteria"; //localizable text 
            base.m_caption = "Data Management";  //localizable text 
            base.m_name = "DataManagement";   //unique id, non-localizable
            try
            {
                // The image is read from an embedded resource named after the class, here
                // "DataManagement.bmp". If loading fails, the error is only traced and the command
                // has no image.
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
            // With a null hook, m_application stays null and m_enabled keeps its default.
            if (hook == null)
                return;

            // The as-cast yields null instead of throwing when the hook is not an IApplication.
            m_application = hook as ESRI.ArcGIS.Framework.IApplication;

            //Disable if it is not ArcMap
            if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        /// <summary>
        /// The settings are kept beside the map document, so the map must be saved first.
        /// </summary>
        public override void OnClick()
        {
            try
            {
                // If the saved-status check fails, nothing is loaded and no form opens.
                if (SitingToolUtilities.CheckMapDocumentSavedStatus_ST(m_application) == false) return;
                string appPath = SitingToolUtilities.DefineApplicationPath_ST(m_application);
                SitingToolSettings settings = new SitingToolSettings(appPath);
                // A new object is loaded on every click, so the form always starts from what is on
                // disk.
                settings.LoadSettings(settings.SitingToolSettingsFile);

                // The using block disposes the form once ShowDialog returns. The dialog result is
                // not read here.
                using (FrmDataManagement frmDataManagement = new FrmDataManagement())
                {
                    frmDataManagement.ArcGISApplication = m_application;
                    frmDataManagement.Settings = settings;
                    frmDataManagement.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Errors from loading or from the form's construction are shown and logged, and
                // the command stays usable.
                MessageBox.Show("Error at MenuItem: DataManagement, OnClick: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at MenuItem: DataManagement, OnClick: " + ex.Message);
            }
        }
    }
}
