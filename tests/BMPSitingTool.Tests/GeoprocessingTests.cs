using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using ArcMap;
using BMPSitingTool.Classes;
using BMPSitingTool.Forms;
using BMPSitingTool.Utilities;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using Xunit;

namespace BMPSitingTool.Tests
{
    /// <summary>The geoprocessing chains of the siting run, through the form's own methods.</summary>
    public class GeoprocessingTests
    {
        private readonly ArcMapApplication m_app;
        private readonly FrmBMPSitingCriteria m_form;
        private readonly string m_folder;

        public GeoprocessingTests()
        {
            string mxd = TestSupport.CopySample();
            m_folder = Path.GetDirectoryName(mxd);
            m_app = ArcMapApplication.Open(mxd);
            m_form = new FrmBMPSitingCriteria { ArcGISApplication = m_app, Settings = new SitingToolSettings(m_folder + "/") { WorkingfolderParent = m_folder } };
            SitingToolGlobal.appCount = 1;
            SitingToolGlobal.createdSoilCount = 1;
        }

        private object Call(string method, params object[] args)
        {
            object result = null;
            var messages = TestSupport.Run(() => result = typeof(FrmBMPSitingCriteria).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_form, args));
            Assert.Empty(messages);
            return result;
        }

        private IFeatureLayer MapLayer(string name)
        {
            return (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer(name, m_app.MxDocument.FocusMap);
        }

        private static double Area(IFeatureLayer layer)
        {
            return Shapefile.ReadAllGeometries(Path.Combine(((IDataset)layer.FeatureClass).Workspace.PathName, ((IDataset)layer.FeatureClass).Name + ".shp")).Sum(g => g.Area);
        }

        [Fact]
        public void BufferBandsAroundLinesAndPolygonsHaveTheExpectedAreas()
        {
            // The 600 ft road: the band from 20 to 50 ft is the 50 ft buffer less the 20 ft one.
            Call("CreateSingleBufferFeature", 20, 50, m_folder, "roads");
            double ring = 60 * 600 + Math.PI * (50 * 50 - 20 * 20);
            Assert.Equal(ring, Area(MapLayer("roadsBuf1_1")), ring * 0.01);

            // Within 30 ft of a 100 ft building: only the band outside it, which RemoveOverlap keeps.
            File.WriteAllText(Path.Combine(m_folder, "sample.mxd"), "units Feet\nlayer building building.shp\n");
            var building = new Feature(new GeometryFactory().ToGeometry(new Envelope(0, 100, 0, 100)), new AttributesTable { { "Id", 1 } });
            Shapefile.WriteAllFeatures(new[] { building }, Path.Combine(m_folder, "building.shp"));
            var app = ArcMapApplication.Open(Path.Combine(m_folder, "sample.mxd"));
            m_form.ArcGISApplication = app;
            Call("CreateSingleBufferFeature", -1, 30, m_folder, "building");
            double band = 400 * 30 + Math.PI * 30 * 30;
            var layer = (IFeatureLayer)SitingToolUtilities.GetInputFeatureLayer("buildingBuf1_1", app.MxDocument.FocusMap);
            Assert.Equal(band, Area(layer), band * 0.01);
        }

        [Fact]
        public void CompositeDissolvesThePracticeLayersByTheirPracticeFields()
        {
            var factory = new GeometryFactory();
            Shapefile.WriteAllFeatures(new[] { new Feature(factory.ToGeometry(new Envelope(0, 100, 0, 100)), new AttributesTable { { "BMP", "GreenRoof" } }) }, Path.Combine(m_folder, "GreenRoof1.shp"));
            Shapefile.WriteAllFeatures(new[] { new Feature(factory.ToGeometry(new Envelope(50, 150, 0, 100)), new AttributesTable { { "BMP", "Swale" } }) }, Path.Combine(m_folder, "Swale1.shp"));

            Call("Create_Composite_Layer", new ArrayList { "GreenRoof", "Swale" });

            IFeatureLayer composite = MapLayer("Composite1");
            IFeatureClass fc = composite.FeatureClass;
            int first = fc.FindField("BMP"), second = fc.FindField("BMP__1");
            var pieces = Enumerable.Range(0, fc.FeatureCount(null)).Select(i => ((ITable)fc).Search(new QueryFilter { WhereClause = "FID = " + i }, false).NextRow())
                .Select(r => r.get_Value(first) + "+" + r.get_Value(second)).OrderBy(s => s).ToArray();
            Assert.Equal(new[] { "+Swale", "GreenRoof+", "GreenRoof+Swale" }, pieces);
            Assert.Equal(5000 * 3, Area(composite), 1);
            Assert.Equal(3, ((IUniqueValueRenderer)((IGeoFeatureLayer)composite).Renderer).ValueCount);
        }
    }
}
