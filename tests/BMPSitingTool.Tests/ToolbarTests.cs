/*
 * Checks that the siting toolbar lists its four commands by class name in a fixed order. It then
 * opens a copy of the sample map and confirms that the host builds each command with the expected
 * caption, a bitmap and its starting enabled state.
 */
using System.Linq;
using ArcMap;
using ESRI.ArcGIS.ADF.BaseClasses;
using Xunit;

namespace BMPSitingTool.Tests
{
    public class ToolbarTests
    {
        [Fact]
        public void ToolbarListsItsFourCommandsInOrderAndTheHostCreatesEach()
        {
            var toolbar = new SitingToolBar();
            Assert.Equal("BMP Siting Tool", toolbar.Caption);
            // Reordering these items means updating the caption and enabled arrays below too,
            // because each array is compared position by position.
            Assert.Equal(new[] { "BMPSitingTool.MenuItems.DataManagement", "BMPSitingTool.MenuItems.SelectBMPTypes", "BMPSitingTool.MenuItems.BMPSitingCriteria", "BMPSitingTool.MenuItems.Help" }, toolbar.Items.ToArray());

            // Each run opens its own copy of the sample map, so the repository's stubs/sample
            // files stay unchanged.
            var app = ArcMapApplication.Open(TestSupport.CopySample());
            var commands = Host.CreateCommands(toolbar, app);
            Assert.Equal(new[] { "Data Management", "Select BMP Types", "BMP Siting Criteria", "Help" }, commands.Select(c => c.Caption).ToArray());
            Assert.All(commands, c => Assert.NotNull(c.Bitmap));
            // A new project has neither settings nor a selection yet.
            Assert.Equal(new[] { true, false, false, true }, commands.Select(c => c.Enabled).ToArray());
        }
    }
}
