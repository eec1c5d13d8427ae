using System.Runtime.InteropServices;
using BMPSitingTool.Common;

namespace BMPSitingTool
{
    [Guid("c9af7675-463a-441e-b7cc-d4ed6b7be894")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("BMPSitingTool.SitingToolBar")]
    public sealed class SitingToolBar : ESRI.ArcGIS.ADF.BaseClasses.BaseToolbar
    {
        /// <summary>
        /// Shared by every class for logging. It starts as the default log name and is replaced
        /// with the project log name once the siting-criteria command opens its form.
        /// </summary>
        public static string LOGFILE = Logger.GenerateDefaultLogFileName("sitingtool");
        #region COM Registration Function(s)
        [ComRegisterFunction]
        [ComVisible(false)]
        private static void RegisterFunction(System.Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryRegistration(registerType);
        }

        [ComUnregisterFunction]
        [ComVisible(false)]
        private static void UnregisterFunction(System.Type registerType)
        {
            // Required for ArcGIS Component Category Registrar support
            ArcGISCategoryUnregistration(registerType);
        }

        #region ArcGIS Component Category Registrar generated code
        /// <summary>
        /// Required method for ArcGIS Component Category registration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryRegistration(System.Type registerType)
        {
            // Doubled braces produce literal braces around the GUID, as the CLSID key requires.
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.MxCommandBars.Register(regKey);
        }
        /// <summary>
        /// Required method for ArcGIS Component Category unregistration -
        /// Do not modify the contents of this method with the code editor.
        /// </summary>
        private static void ArcGISCategoryUnregistration(System.Type registerType)
        {
            string regKey = string.Format("HKEY_CLASSES_ROOT\\CLSID\\{{{0}}}", registerType.GUID);
            ESRI.ArcGIS.ADF.CATIDs.MxCommandBars.Unregister(regKey);
        }

        #endregion
        #endregion

        /// <summary>
        /// Items are added by ProgId, so each string must match the ProgId attribute of a
        /// registered command. The order here is the order on the toolbar.
        /// </summary>
        public SitingToolBar()
        {
                string  strCmd= "BMPSitingTool.MenuItems.DataManagement";
                AddItem(strCmd);
                strCmd = "BMPSitingTool.MenuItems.SelectBMPTypes";
                AddItem(strCmd);
                strCmd = "BMPSitingTool.MenuItems.BMPSitingCriteria";
                AddItem(strCmd);
                strCmd= "BMPSitingTool.MenuItems.Help";
                AddItem(strCmd);
        }

        public override string Caption
        {
            get { return "BMP Siting Tool"; }
        }

        public override string Name
        {
            get { return "SitingToolBar"; }
        }
    }
}
