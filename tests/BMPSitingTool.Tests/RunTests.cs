using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ArcMap;
using BMPSitingTool.Classes;
using BMPSitingTool.Forms;
using BMPSitingTool.Utilities;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using NetTopologySuite.IO.Esri;
using Xunit;

namespace BMPSitingTool.Tests
{
    /// <summary>Siting runs on a copy of the sample map, begun behind the licence check as the command's OnClick does.</summary>
    public class RunTests
    {
        private readonly ArcMapApplication m_app;
        private readonly string m_folder;
        private readonly SitingToolSettings m_settings;
        private readonly BMPCriteria m_criteria;
        private readonly SelectedBMPType m_selection;

        public RunTests()
        {
            string mxd = TestSupport.CopySample();
            m_folder = Path.GetDirectoryName(mxd) + "/";
            m_app = ArcMapApplication.Open(mxd);
            m_settings = new SitingToolSettings(m_folder)
            {
                DEMdata = "dem", Landusedata = "landuse", RasterLanduseData = "landuse_ras", RasterLanduseTable = "lu_lookup", Roaddata = "roads",
                Soildata = "soils", SoilTable = "soiltable", Streamdata = "streams", Imperviousdata = "impervious", WTdata = "watertable",
                Landownerdata = "ownership", Rasterfolder = m_folder + "Cache", ZUnit = "Feet"
            };
            m_settings.SaveSettings(m_settings.SitingToolSettingsFile);
            m_criteria = new BMPCriteria(m_folder);
            m_criteria.LoadBMPCriteria(m_criteria.SitingToolCriteriaFile);
            m_selection = new SelectedBMPType(m_folder);
        }

        /// <summary>Runs the siting of the selected practices; returns the messages shown.</summary>
        private List<string> Run(params string[] practices)
        {
            m_selection.SelectedBMP = practices.ToList();
            m_selection.SaveSelectedBMPList(m_selection.SelectBMPTypeFile);
            var form = new FrmBMPSitingCriteria { ArcGISApplication = m_app, BMPCriteria = m_criteria, SelectedBMPType = m_selection, Settings = m_settings };
            var messages = TestSupport.Run(() =>
            {
                form.Show();
                typeof(FrmBMPSitingCriteria).GetMethod("cmdRun_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
            });
            form.Close();
            return messages;
        }

        private string[] LayerNames()
        {
            IMap map = m_app.MxDocument.FocusMap;
            return Enumerable.Range(0, map.LayerCount).Select(i => map.get_Layer(i).Name).ToArray();
        }

        [Fact]
        public void RunSitesEachPracticeAndComposesTheResults()
        {
            var messages = Run("Bioretention", "Green Roof", "Porous Pavement", "Wet Pond", "Vegetated Swale", "Infiltration Trench");
            Assert.Equal(new[] { "No result generated for the following BMPs: \nWet Pond", "Analysis completed." }, messages);
            string[] layers = LayerNames();
            Assert.Contains("GreenRoof1", layers);
            Assert.Contains("Composite1", layers);
        }
    }
}
