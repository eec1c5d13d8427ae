/*
 * ArcMap command that shows a help text file stored beside the tool. The file is read from a Help
 * folder next to the executing assembly, and its whole content is shown in one message box.
 * OnCreate keeps the application and enables the command only under ArcMap. The COM register and
 * unregister functions add the class to the ArcMap commands category or remove it.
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
    /// Shows the help text that ships beside the tool.
    /// </summary>
    [Guid("9563edd2-a916-4b2a-91a8-a8ec0cec19f7")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("BMPSitingTool.MenuItems.Help")]
    public sealed class Help : ESRI.ArcGIS.ADF.BaseClasses.BaseCommand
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
        /// Stays null until OnCreate receives an IApplication hook.
        /// </summary>
        private ESRI.ArcGIS.Framework.IApplication m_application;

        public Help()
        {
            base.m_category = "BMP Siting Criteria"; //localizable text 
            base.m_caption = "Help";  //localizable text 
            base.m_name = "Help";   //unique id, non-localizable
            try
            {
                string bitmapResourceName = GetType().Name + ".bmp";
                // The image comes from an embedded resource named "Help.bmp". If loading fails,
                // the error is only traced.
                base.m_bitmap = new System.Drawing.Bitmap(GetType(), bitmapResourceName);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex.Message, "Invalid Bitmap");
            }
        }

        public override void OnCreate(object hook)
        {
            // A null hook leaves the command at its default enabled state.
            if (hook == null)
                return;

            // The as-cast gives null rather than throwing for a hook of another type.
            m_application = hook as ESRI.ArcGIS.Framework.IApplication;

            //Disable if it is not ArcMap
            if (hook is ESRI.ArcGIS.ArcMapUI.IMxApplication)
                base.m_enabled = true;
            else
                base.m_enabled = false;
        }

        public override void OnClick()
        {
            try
            {
                // The path depends on the assembly location, not on the map document. An assembly
                // in folder X is read from X\Help\BMPSitingToolHelp.txt.
                string helpFile = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "Help", "BMPSitingToolHelp.txt");
                // ReadAllText loads the whole file at once. A missing file or folder throws, and
                // the catch below reports it.
                MessageBox.Show(File.ReadAllText(helpFile), Resource.BMPSitingTitle + " Help", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                // Shown and logged, so a missing help file leaves the rest of the toolbar working.
                MessageBox.Show("Error at MenuItem: Help, OnClick: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at MenuItem: Help, OnClick: " + ex.Message);
            }
        }
    }
}
