using System;
using BMPSitingTool.Common;
using ESRI.ArcGIS.esriSystem;

namespace BMPSitingTool.Classes
{
    /// <summary>Asks the licence manager for the Spatial Analyst extension the siting run needs.</summary>
    class CheckSpatialAnalyst
    {
        public bool CheckSuccess()
        {
            try
            {
                // True only when the status is checked out. Any other status, or an exception
                // (which is logged), gives false.
                IAoInitialize aoInitialize = new AoInitializeClass();
                return aoInitialize.CheckOutExtension(esriLicenseExtensionCode.esriLicenseExtensionCodeSpatialAnalyst) == esriLicenseStatus.esriLicenseCheckedOut;
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at CheckSpatialAnalyst: " + ex.Message);
                return false;
            }
        }
    }
}
