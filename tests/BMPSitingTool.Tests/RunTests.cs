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
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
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

        /// <summary>The union of the result layer's features of practice strBMP in the last run, in sample coordinates (0-600 ft).</summary>
        private Geometry Sites(string strBMP)
        {
            var layer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(strBMP.Replace(" ", "") + SitingToolGlobal.appCount, m_app.MxDocument.FocusMap);
            var dataset = (IDataset)layer.FeatureClass;
            var shapes = Shapefile.ReadAllGeometries(Path.Combine(dataset.Workspace.PathName, dataset.Name + ".shp"));
            var union = new GeometryFactory().BuildGeometry(shapes).Union();
            union.Apply(new AffineTransformation(1, 0, -10000, 0, 1, -20000));
            return union;
        }

        /// <summary>Sites a practice whose only criteria are the given ones (criterion, value).</summary>
        private Geometry SitesFor(params string[] criteria)
        {
            var practice = new BMPobj { BMPName = "Test Practice" };
            foreach (var state in typeof(BMPobj).GetProperties().Where(p => p.Name.EndsWith("_State"))) state.SetValue(practice, "0");
            for (int i = 0; i < criteria.Length; i += 2)
            {
                typeof(BMPobj).GetProperty("DC_" + criteria[i] + "_State").SetValue(practice, "1");
                typeof(BMPobj).GetProperty("DC_" + criteria[i])?.SetValue(practice, criteria[i + 1]);
            }
            m_criteria.SetOneBMP(practice.BMPName, practice);
            Assert.Equal(new[] { "Analysis completed." }, Run(practice.BMPName));
            return Sites(practice.BMPName);
        }

        private static Geometry Box(double u0, double v0, double u1, double v1)
        {
            return new GeometryFactory().ToGeometry(new Envelope(u0, u1, v0, v1));
        }

        /// <summary>Asserts the sites are the expected area, give or take a few square feet.</summary>
        private static void AssertSites(Geometry expected, Geometry sites)
        {
            Assert.True(expected.SymmetricDifference(sites).Area < 10, "sites differ from the expected area by " + expected.SymmetricDifference(sites).Area + " sq ft");
        }

        [Fact]
        public void RunSitesEachPracticeAndComposesTheResults()
        {
            var messages = Run("Bioretention", "Green Roof", "Porous Pavement", "Wet Pond", "Vegetated Swale", "Infiltration Trench");
            Assert.Equal(new[] { "No result generated for the following BMPs: \nWet Pond", "Analysis completed." }, messages);

            // Green roofs are the buildings; porous pavement the parking lot and the road west of
            // the stream (east of it the soils are C and the water table shallow).
            AssertSites(Box(50, 400, 150, 500).Union(Box(350, 420, 420, 520)), Sites("Green Roof"));
            AssertSites(Box(50, 150, 200, 300).Union(Box(0, 330, 300, 350)), Sites("Porous Pavement"));
            // Bioretention: grass (the suitable land use) more than 50 ft west of the stream.
            AssertSites(Box(0, 0, 250, 600).Difference(Box(0, 330, 250, 350)).Difference(Box(50, 150, 200, 300)).Difference(Box(50, 400, 150, 500)), Sites("Bioretention"));
            // The composite covers every practice's sites, split by the practices that share them.
            Geometry all = new[] { "Bioretention", "Green Roof", "Porous Pavement", "Vegetated Swale", "Infiltration Trench" }.Select(Sites).Aggregate((a, b) => a.Union(b));
            AssertSites(all, Sites("Composite"));
            Assert.Contains("VegetatedSwale" + SitingToolGlobal.appCount, LayerNames());
            // The run's result layers are left shown, the rest hidden; no temporary layer is left.
            IMap map = m_app.MxDocument.FocusMap;
            Assert.Equal(new[] { "Bioretention", "Composite", "GreenRoof", "InfiltrationTrench", "PorousPavement", "VegetatedSwale" }.Select(n => n + SitingToolGlobal.appCount),
                Enumerable.Range(0, map.LayerCount).Select(i => map.get_Layer(i)).Where(l => l.Visible).Select(l => l.Name).OrderBy(n => n));
            Assert.DoesNotContain("TempLayer", LayerNames());

            // A second run in the same session makes its own layers.
            int first = SitingToolGlobal.appCount;
            Assert.Equal(new[] { "Analysis completed." }, Run("Green Roof", "Porous Pavement"));
            Assert.Equal(first + 1, SitingToolGlobal.appCount);
            AssertSites(Box(50, 400, 150, 500).Union(Box(350, 420, 420, 520)), Sites("Green Roof"));
            Assert.Contains("Composite" + SitingToolGlobal.appCount, LayerNames());
        }

        [Fact]
        public void BufferCriteriaKeepTheBandNearRoadsAndExcludeTheBandNearStreams()
        {
            AssertSites(Box(0, 290, 600, 390), SitesFor("RB", "<50"));
            AssertSites(Box(0, 0, 250, 600).Union(Box(350, 0, 600, 600)), SitesFor("SB", ">50"));

            // A band around a layer with a short name: the union's field for its inner buffer is
            // not the band's name cut to 10 characters.
            IMap map = m_app.MxDocument.FocusMap;
            map.AddLayer(new FeatureLayer { FeatureClass = ((IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer("roads", map)).FeatureClass, Name = "rd" });
            m_settings.Roaddata = "rd";
            m_settings.SaveSettings(m_settings.SitingToolSettingsFile);
            AssertSites(Box(0, 290, 600, 320).Union(Box(0, 360, 600, 390)), SitesFor("RB", "20-50"));
        }

        [Fact]
        public void SlopeCriterionLeavesOutTheSteepEastStrip()
        {
            // The column at the strip's foot is right at 5 %, and the grid's corners take half
            // gradients, so only the land well inside each side is certain.
            Geometry sites = SitesFor("DS", "<5");
            Assert.True(sites.Covers(Box(0, 0, 440, 600)));
            Assert.Equal(0, sites.Intersection(Box(450, 10, 590, 590)).Area);
        }

        [Fact]
        public void DrainageAreaCriterionKeepsTheCellsDrainingMoreThanTheThreshold()
        {
            // Only the east strip's outlet column gathers more than half an acre.
            Geometry sites = SitesFor("DA", ">0.5");
            Assert.True(sites.Area > 0);
            Assert.True(Box(440, 0, 450, 600).Covers(sites));
        }

        [Fact]
        public void SoilGroupAndWaterTableCriteriaFilterByTheirData()
        {
            AssertSites(Box(300, 0, 600, 600), SitesFor("HG", "C-D"));
            AssertSites(Box(0, 0, 300, 600), SitesFor("WT", ">2"));
        }

        [Fact]
        public void OwnershipCriterionKeepsTheChosenOwnersLand()
        {
            AssertSites(Box(300, 0, 600, 600), SitesFor("LO", "1"));
        }
    }
}
