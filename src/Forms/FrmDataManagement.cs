namespace BMPSitingTool.Forms
{
    // PLACEHOLDER: to be replaced by the real form.
    public partial class FrmDataManagement : System.Windows.Forms.Form
    {
        public ESRI.ArcGIS.Framework.IApplication ArcGISApplication { set; private get; }
        public BMPSitingTool.Classes.SitingToolSettings Settings { get; set; }
    }
}
