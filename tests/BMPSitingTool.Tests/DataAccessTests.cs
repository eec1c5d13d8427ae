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
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using Xunit;

namespace BMPSitingTool.Tests
{
    /// <summary>How the run reads and copies the user's data, through the tool's own methods.</summary>
    public class DataAccessTests
    {
        private readonly ArcMapApplication m_app;
        private readonly FrmBMPSitingCriteria m_form;
        private readonly SitingToolSettings m_settings;

        public DataAccessTests()
        {
            string mxd = TestSupport.CopySample();
            string folder = Path.GetDirectoryName(mxd) + "/";
            m_app = ArcMapApplication.Open(mxd);
            m_settings = new SitingToolSettings(folder)
            {
                Roaddata = "roads", Soildata = "soils", SoilTable = "soiltable", RasterLanduseData = "landuse_ras", RasterLanduseTable = "lu_lookup",
                WTdata = "watertable", Landusedata = "landuse", Landownerdata = "ownership", Rasterfolder = folder + "Cache"
            };
            m_settings.SaveSettings(m_settings.SitingToolSettingsFile);
            m_form = new FrmBMPSitingCriteria { ArcGISApplication = m_app, Settings = m_settings };
            Assert.Empty(TestSupport.Run(() => Assert.True((bool)Call("CreateWorkfolder"))));
        }

        private object Call(string method, params object[] args)
        {
            return typeof(FrmBMPSitingCriteria).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_form, args);
        }

        private string[] FieldNames(string name)
        {
            IFields fields = SitingToolUtilities.OpenShapeFile(m_settings.WorkingfolderParent, name).Fields;
            return Enumerable.Range(0, fields.FieldCount).Select(i => fields.get_Field(i).Name).ToArray();
        }

        [Fact]
        public void ValidationWithJoinReadsTheTablesInTheResultFolderAndJoinsTheLandUseRaster()
        {
            bool valid = false;
            Assert.Empty(TestSupport.Run(() => valid = SitingToolUtilities.ValidateDatasets_ST(true, m_app.MxDocument.FocusMap, m_settings)));
            Assert.True(valid);
            Assert.Equal("landuse_ras_Ras_Join", m_settings.RasterLanduseData);
            Assert.Contains("SUITABLE", FieldNames(m_settings.RasterLanduseData));

            // A soil table whose HYDGRP holds numbers is refused with the code's message.
            string table = Path.Combine(m_settings.WorkingfolderParent, "soiltable.dbf");
            File.Delete(table);
            using (var writer = new DbfWriter(table, new DbfField[] { new DbfCharacterField("MUKEY", 10), new DbfNumericInt32Field("HYDGRP") }, null)) { }
            var messages = TestSupport.Run(() => valid = SitingToolUtilities.ValidateDatasets_ST(true, m_app.MxDocument.FocusMap, m_settings));
            Assert.False(valid);
            Assert.Equal(new[] { "Field \"HYDGRP\" should be of type string in Soil table (soiltable)." }, messages);
        }

        [Fact]
        public void FeatureDataIsCopiedIntoTheResultFolder()
        {
            bool copied = false;
            Assert.Empty(TestSupport.Run(() => copied = (bool)Call("Copy_FeatureData_toWorkfolder", "landuse")));
            Assert.True(copied);
            var source = Shapefile.ReadAllFeatures(Path.Combine(Path.GetDirectoryName(m_settings.ApplicationPath), "landuse.shp"));
            var copy = Shapefile.ReadAllFeatures(Path.Combine(m_settings.WorkingfolderParent, "landuse.shp"));
            Assert.Equal(source.Select(f => f.Attributes["LU_DESC"] + ":" + f.Geometry.Area), copy.Select(f => f.Attributes["LU_DESC"] + ":" + f.Geometry.Area));
            Assert.Empty(TestSupport.Run(() => copied = (bool)Call("Copy_FeatureData_toWorkfolder", "nosuchlayer")));
            Assert.False(copied);
        }

        [Fact]
        public void SoilJoinKeepsTheSoilsOfTheTableWithTheirHydrologicGroup()
        {
            // Only map unit 101 is in this soil table, so only its polygon is joined.
            string table = Path.Combine(m_settings.WorkingfolderParent, "soiltable.dbf");
            File.Delete(table);
            var fields = new DbfField[] { new DbfCharacterField("MUKEY", 10), new DbfCharacterField("HYDGRP", 3) };
            using (var writer = new DbfWriter(table, fields, null)) { fields[0].Value = "101"; fields[1].Value = "B"; writer.Write(); }

            object[] args = { "soils", "soiltable", "MUKEY", "MUKEY", null };
            Assert.Empty(TestSupport.Run(() => Call("Copy_SoilFeatureData_toWorkfolder", args)));
            Assert.Equal("soils_Join", args[4]);
            var joined = Shapefile.ReadAllFeatures(Path.Combine(m_settings.WorkingfolderParent, "soils_Join.shp"));
            Assert.Equal(new[] { "101:B" }, joined.Select(f => f.Attributes["MUKEY"] + ":" + f.Attributes["HYDGRP"]));
        }
    }
}
