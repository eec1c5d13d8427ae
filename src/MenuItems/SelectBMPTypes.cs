/*
 * ArcMap command that opens the form for choosing practice types. It is enabled only under ArcMap
 * and only while the settings file exists. Enabled rebuilds the settings path each time it is
 * queried, so the command turns on as soon as the data has been saved. OnClick requires a saved
 * map document. It then loads the settings and builds criteria and selected-type objects from the
 * same application path, and hands all of them to the form before showing it modally.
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
    /// Opens the form where the practice types to site are chosen and saved to the selected-BMP file.
    /// </summary>
    [Guid("01d1ed3e-7720-42aa-9f6d-ef95612668dd")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("BMPSitingTool.MenuItems.SelectBMPTypes")]
    public sealed class SelectBMPTypes : ESRI.ArcGIS.ADF.BaseClasses.BaseCommand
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
            // The doubled braces in the format produce literal braces around the class GUID in the
            // CLSID key.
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
        /// Set in OnCreate. Enabled and OnClick both derive the application path from it.
        /// </summary>
        private ESRI.ArcGIS.Framework.IApplication m_application;

        public SelectBMPTypes()
        {
            base.m_category = "BMP Siting Criteria"; //localizable text 
            base.m_caption = "Select BMP Types";  //localizable text 
            base.m_name = "SelectBMPTypes";   //unique id, non-localizable
            try
            {
                string bitmapResourceName = GetType().Name + ".bmp";
                // The image comes from an embedded resource named "SelectBMPTypes.bmp". If loading
                // fails, the error is only traced.
                base.m_bitmap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        public override void OnCreate(object hook)
        {
            if (hook == null)
                return;

            // The as-cast gives null rather than throwing when the hook is not an IApplication.
            m_application = hook as ESRI.ArcGIS.Framework.IApplication;

            //Disable if it is not ArcMap
            if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        /// <summary>
        /// Enabled once the settings file exists beside the map document, so the types are chosen
        /// after the data.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                // This runs on every query of Enabled and builds a settings object only to get the
                // file name.
                string appPath = SitingToolUtilities.DefineApplicationPath_ST(m_application);
                // The && short-circuits, so the file test runs only when the base state is
                // enabled.
                return base.Enabled && File.Exists(new SitingToolSettings(appPath).SitingToolSettingsFile);
            }
        }

        public override void OnClick()
        {
            try
            {
                // If the saved-status check fails, nothing is loaded and no form opens.
                if (SitingToolUtilities.CheckMapDocumentSavedStatus_ST(m_application) == false) return;
                string appPath = SitingToolUtilities.DefineApplicationPath_ST(m_application);
                SitingToolSettings settings = new SitingToolSettings(appPath);
                // A fresh load each click gives the form the data choices last saved by the data
                // management form.
                settings.LoadSettings(settings.SitingToolSettingsFile);

                using (FrmSelectBMPTypes frmSelectBMPTypes = new FrmSelectBMPTypes())
                {
                    frmSelectBMPTypes.ArcGISApplication = m_application;
                    frmSelectBMPTypes.Settings = settings;
                    // The criteria and selected-type objects are built from the same application
                    // path as the settings, so all three refer to one location.
                    frmSelectBMPTypes.BMPCriteria = new BMPCriteria(appPath);
                    frmSelectBMPTypes.SelectedBMPType = new SelectedBMPType(appPath);
                    // The using block disposes the form after the dialog returns. The result is
                    // not read here.
                    frmSelectBMPTypes.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                // Errors from loading or from building the form are shown and logged instead of
                // reaching ArcMap.
                MessageBox.Show("Error at MenuItem: SelectBMPTypes, OnClick: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at MenuItem: SelectBMPTypes, OnClick: " + ex.Message);
            }
        }
    }
}
