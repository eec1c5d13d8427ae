using System.IO;
using BMPSitingTool.Classes;
using Xunit;

namespace BMPSitingTool.Tests
{
    public class ProjectFilesTests
    {
        [Fact]
        public void SettingsAndCriteriaRoundTripAndANewProjectStartsFromTheShippedCriteria()
        {
            string folder = TestSupport.NewFolder() + "/";
            var settings = new SitingToolSettings(folder) { DEMdata = "dem", SoilTable = "soiltable", WorkingfolderParent = folder + "Result1", ZUnit = "Meter" };
            settings.SaveSettings(settings.SitingToolSettingsFile);
            var loaded = new SitingToolSettings(folder);
            loaded.LoadSettings(loaded.SitingToolSettingsFile);
            Assert.Equal(new[] { "dem", "soiltable", folder + "Result1", "Meter", "" }, new[] { loaded.DEMdata, loaded.SoilTable, loaded.WorkingfolderParent, loaded.ZUnit, loaded.Roaddata });

            var criteria = new BMPCriteria(folder);
            Assert.False(File.Exists(criteria.SitingToolCriteriaFile.Replace('\\', '/')));
            criteria.LoadBMPCriteria(criteria.SitingToolCriteriaFile);
            Assert.Contains("Green Roof", criteria.GetBMPTypeList().ToArray());
            Assert.Contains("Porous Pavement", criteria.GetBMPTypeList().ToArray());
            Assert.Equal("1", criteria.GetOneBMP("Green Roof").DC_BB_State);

            criteria.GetOneBMP("Porous Pavement").DC_DS = "<3";
            criteria.SaveBMPCriteria(criteria.SitingToolCriteriaFile);
            var reloaded = new BMPCriteria(folder);
            reloaded.LoadBMPCriteria(reloaded.SitingToolCriteriaFile);
            Assert.Equal("<3", reloaded.GetOneBMP("Porous Pavement").DC_DS);
            Assert.Equal(criteria.GetBMPTypeList().ToArray(), reloaded.GetBMPTypeList().ToArray());
        }
    }
}
