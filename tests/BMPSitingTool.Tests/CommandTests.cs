/*
 * Drives the toolbar's commands through their dialogs and checks both the messages they show and
 * the files they write. The constructor gives each test its own copy of the sample map, and
 * Command opens a command on that copy. TestSupport.Run is given the click, plus in most tests a
 * callback that works each dialog that opens, and returns the texts of the messages shown. Saved
 * results are then read back with the same settings and selection classes the tool uses. Some
 * tests first write those files, or edit the map copy, to set up the case under test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ArcMap;
using BMPSitingTool.Classes;
using ESRI.ArcGIS.ADF.BaseClasses;
using Xunit;

namespace BMPSitingTool.Tests
{
    /// <summary>The toolbar's commands as the host creates and clicks them, on a copy of the sample map.</summary>
    public class CommandTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test works on a fresh copy and files
        /// saved by one test never reach another.
        /// </summary>
        private readonly string m_mxd;
        /// <summary>
        /// The folder holding the map copy. Settings and selection files live here, and the tool's
        /// classes are given this folder with a trailing "/".
        /// </summary>
        private readonly string m_folder;

        public CommandTests()
        {
            m_mxd = TestSupport.CopySample();
            m_folder = Path.GetDirectoryName(m_mxd);
        }

        private BaseCommand Command(string caption)
        {
            // Each call opens the map file again, so edits made to the copy before the call (see
            // the test that appends a layer) are seen. Single throws when no command, or more than
            // one, has the caption.
            return Host.CreateCommands(new SitingToolBar(), ArcMapApplication.Open(m_mxd)).Single(c => c.Caption == caption);
        }

        private static void Choose(Form form, string list, string item)
        {
            ComboBox combo = TestSupport.Control<ComboBox>(form, list);
            // The item is chosen by its text. An item that is not in the list gives IndexOf -1,
            // and setting that clears the selection rather than failing.
            combo.SelectedIndex = combo.Items.IndexOf(item);
        }

        private SitingToolSettings SavedSettings()
        {
            // The settings are read from the saved file rather than from the dialog, so the
            // assertions check what the command actually wrote.
            var settings = new SitingToolSettings(m_folder + "/");
            settings.LoadSettings(settings.SitingToolSettingsFile);
            return settings;
        }

        [Fact]
        public void SelectBMPTypesSavesTheChosenPractices()
        {
            var messages = TestSupport.Run(() => Command("Select BMP Types").OnClick(), form =>
            {
                // Bioretention and Wet Pond are selected and the rest deselected; cmdAdd moves
                // them to the chosen list and cmdSave writes SelectedBMP.xml.
                foreach (ListViewItem item in TestSupport.Control<ListView>(form, "lstBMP").Items)
                    item.Selected = item.Text == "Bioretention" || item.Text == "Wet Pond";
                TestSupport.Control<Button>(form, "cmdAdd").PerformClick();
                TestSupport.Control<Button>(form, "cmdSave").PerformClick();
            });

            Assert.Empty(messages);
            var saved = new SelectedBMPType(m_folder + "/");
            // The file is read back by a fresh object, so the check covers both what was saved and
            // the order it was saved in.
            saved.LoadSelectedBMPList(Path.Combine(m_folder, "SelectedBMP.xml"));
            Assert.Equal(new[] { "Bioretention", "Wet Pond" }, saved.SelectedBMP);
        }

        [Fact]
        public void SelectBMPTypesShowsTheSavedPracticesByTheirWholeNames()
        {
            // A practice whose name begins with a saved one comes first, and a saved practice is
            // no longer in the criteria.
            var criteria = new BMPCriteria(m_folder + "/");
            criteria.LoadBMPCriteria(criteria.SitingToolCriteriaFile);
            criteria.BMPList.Insert(0, new BMPobj { BMPName = "Wet Pond Extended" });
            criteria.SaveBMPCriteria(criteria.SitingToolCriteriaFile);
            // The practices are saved in the order Wet Pond, Retired Practice, Green Roof. The
            // dialog is expected to list them as Green Roof, Retired Practice, Wet Pond.
            var selected = new SelectedBMPType(m_folder + "/") { SelectedBMP = new List<string> { "Wet Pond", "Retired Practice", "Green Roof" } };
            selected.SaveSelectedBMPList(selected.SelectBMPTypeFile);

            string[] available = null, chosen = null;
            var messages = TestSupport.Run(() => Command("Select BMP Types").OnClick(), form =>
            {
                available = TestSupport.Control<ListView>(form, "lstBMP").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                chosen = TestSupport.Control<ListView>(form, "lstBMPSel").Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                // The dialog is closed with button1, and only its list contents are checked.
                TestSupport.Control<Button>(form, "button1").PerformClick();
            });

            Assert.Empty(messages);
            // Wet Pond is saved, yet "Wet Pond Extended" is still available, so names match whole
            // rather than by prefix. It was inserted first in the criteria but is listed last, in
            // alphabetical order.
            Assert.Equal(new[] { "Bioretention", "Infiltration Trench", "Porous Pavement", "Vegetated Swale", "Wet Pond Extended" }, available);
            Assert.Equal(new[] { "Green Roof", "Retired Practice", "Wet Pond" }, chosen);
        }

        [Fact]
        public void SelectBMPTypesRefusesAnEmptySelection()
        {
            bool stayedOpen = false;
            var messages = TestSupport.Run(() => Command("Select BMP Types").OnClick(), form =>
            {
                TestSupport.Control<Button>(form, "cmdSave").PerformClick();
                // Visibility is read straight after cmdSave, which shows the refusal kept the
                // dialog open.
                stayedOpen = form.Visible;
                TestSupport.Control<Button>(form, "button1").PerformClick();
            });

            Assert.Equal(new[] { "Please select at least one BMP." }, messages);
            Assert.True(stayedOpen);
            // A refused save writes no selection file.
            Assert.False(File.Exists(Path.Combine(m_folder, "SelectedBMP.xml")));
        }

        [Fact]
        public void DataManagementSavesTheChosenLayersAndShowsThemAgain()
        {
            // Each combo box name maps to the layer or unit chosen in it. The same map then checks
            // what the reopened dialog shows.
            var chosen = new Dictionary<string, string>
            {
                { "cmbDEMdata", "dem" }, { "cmbZUnit", "Meter" }, { "cmbLandusedata", "landuse" }, { "cmbRasterLanduseData", "landuse_ras" },
                { "cmbRasterLanduseTable", "lu_lookup" }, { "cmbRoaddata", "roads" }, { "cmbSoildata", "soils" }, { "cmbSoilTable", "soiltable" },
                { "cmbStreamdata", "streams" }, { "cmbImperviousdata", "impervious" }, { "cmbWTdata", "watertable" }, { "cmbLandownerdata", "ownership" },
            };
            bool closed = false;
            var messages = TestSupport.Run(() => Command("Data Management").OnClick(), form =>
            {
                foreach (var choice in chosen) Choose(form, choice.Key, choice.Value);
                TestSupport.Control<Button>(form, "cmdSave").PerformClick();
                // The dialog closes once its result is set; closing it here otherwise keeps a failure from hanging.
                closed = form.DialogResult == DialogResult.OK;
                if (!closed) form.Close();
            });

            Assert.Empty(messages);
            Assert.True(closed);
            SitingToolSettings settings = SavedSettings();
            Assert.Equal(new[] { "dem", "Meter", "landuse", "landuse_ras", "lu_lookup", "roads", "soils", "soiltable", "streams", "impervious", "watertable", "ownership" },
                new[] { settings.DEMdata, settings.ZUnit, settings.Landusedata, settings.RasterLanduseData, settings.RasterLanduseTable, settings.Roaddata, settings.Soildata,
                    settings.SoilTable, settings.Streamdata, settings.Imperviousdata, settings.WTdata, settings.Landownerdata });
            // A successful save also records the Cache folder under the map's folder as the raster
            // folder.
            Assert.Equal(m_folder + "/Cache", settings.Rasterfolder);

            var shown = new Dictionary<string, string>();
            messages = TestSupport.Run(() => Command("Data Management").OnClick(), form =>
            {
                // The command is opened a second time, and each combo box must show the saved
                // choice, which proves the settings are loaded back into the dialog.
                foreach (string list in chosen.Keys) shown[list] = TestSupport.Control<ComboBox>(form, list).Text;
                TestSupport.Control<Button>(form, "cmdClose").PerformClick();
            });
            Assert.Empty(messages);
            Assert.Equal(chosen, shown);
        }

        [Fact]
        public void DataManagementRefusesAWaterTableWithoutDepths()
        {
            bool stayedOpen = false;
            var messages = TestSupport.Run(() => Command("Data Management").OnClick(), form =>
            {
                // The roads layer has no GWdep_ft field, so choosing it as the water table must be
                // refused.
                Choose(form, "cmbWTdata", "roads");
                TestSupport.Control<Button>(form, "cmdSave").PerformClick();
                stayedOpen = form.Visible;
                TestSupport.Control<Button>(form, "cmdClose").PerformClick();
            });

            Assert.Equal(new[] { "Water table depth field is missing in water table data (roads).\n'GWdep_ft' field should be available for analysis." }, messages);
            Assert.True(stayedOpen);
            // The cache folder is recorded only once the checks pass.
            Assert.Equal("", SavedSettings().Rasterfolder);
        }

        [Fact]
        public void DataManagementRefusesARasterNameTwoLayersShare()
        {
            // The appended line gives the map copy a second raster layer named "dem". Command
            // opens the map only after this edit, so the dialog sees both layers.
            File.AppendAllText(m_mxd, "layer dem impervious\n");
            bool stayedOpen = false;
            var messages = TestSupport.Run(() => Command("Data Management").OnClick(), form =>
            {
                Choose(form, "cmbDEMdata", "dem");
                TestSupport.Control<Button>(form, "cmdSave").PerformClick();
                stayedOpen = form.Visible;
                TestSupport.Control<Button>(form, "cmdClose").PerformClick();
            });

            Assert.Equal(new[] { "More than one raster layer is named \"dem\". Please give each raster layer its own name." }, messages);
            Assert.True(stayedOpen);
        }

        [Fact]
        public void HelpShowsTheHelpTextThatShipsWithTheTool()
        {
            // No callback is passed, and the expected message is read from the help file in the
            // repository, so the test follows any change to that file.
            var messages = TestSupport.Run(() => Command("Help").OnClick());

            Assert.Equal(new[] { File.ReadAllText(Path.Combine(TestSupport.RepositoryFolder, "src", "Help", "BMPSitingToolHelp.txt")) }, messages);
        }

        [Fact]
        public void BMPSitingCriteriaIsRefusedWithoutSpatialAnalyst()
        {
            // DEM, soils and a selected practice are saved first so the command is enabled; only
            // the licence check is left to refuse it.
            var settings = new SitingToolSettings(m_folder + "/") { DEMdata = "dem", Soildata = "soils", SoilTable = "soiltable" };
            settings.SaveSettings(settings.SitingToolSettingsFile);
            var selected = new SelectedBMPType(m_folder + "/") { SelectedBMP = new List<string> { "Bioretention" } };
            selected.SaveSelectedBMPList(selected.SelectBMPTypeFile);
            BaseCommand command = Command("BMP Siting Criteria");
            // Enabled is checked before clicking, so the refusal cannot come from a disabled
            // command.
            Assert.True(command.Enabled);

            var forms = new List<Form>();
            // Both clicks run in a single Run call, and forms.Add records every form that opens;
            // none is expected.
            var messages = TestSupport.Run(() => { command.OnClick(); command.OnClick(); }, forms.Add);

            // Each click asks for the licence again.
            Assert.Equal(new[] { "Spatial analyst not exist.", "Spatial analyst not exist." }, messages);
            Assert.Empty(forms);
        }
    }
}
