using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using ArcMap;
using BMPSitingTool.Classes;
using BMPSitingTool.Forms;
using Xunit;

namespace BMPSitingTool.Tests
{
    /// <summary>
    /// The criteria form behind the Spatial Analyst check, which the stand-in always refuses: made
    /// and shown as BMPSitingCriteria.OnClick does once the check passes.
    /// </summary>
    public class CriteriaFormTests : IDisposable
    {
        private readonly ArcMapApplication m_app;
        private readonly string m_appPath;
        private readonly List<Form> m_forms = new List<Form>();

        public CriteriaFormTests()
        {
            string mxd = TestSupport.CopySample();
            m_app = ArcMapApplication.Open(mxd);
            m_appPath = Path.GetDirectoryName(mxd) + "/";
            var settings = new SitingToolSettings(m_appPath) { DEMdata = "dem", Roaddata = "roads", Soildata = "soils", SoilTable = "soiltable", Streamdata = "streams", WTdata = "watertable", Landownerdata = "ownership" };
            settings.SaveSettings(settings.SitingToolSettingsFile);
            var selected = new SelectedBMPType(m_appPath) { SelectedBMP = new List<string> { "Bioretention", "Vegetated Swale" } };
            selected.SaveSelectedBMPList(selected.SelectBMPTypeFile);
        }

        /// <summary>Shows the form on the project's files; it shows the first selected practice, Bioretention.</summary>
        private FrmBMPSitingCriteria ShowForm()
        {
            var settings = new SitingToolSettings(m_appPath);
            settings.LoadSettings(settings.SitingToolSettingsFile);
            var selected = new SelectedBMPType(m_appPath);
            selected.LoadSelectedBMPList(selected.SelectBMPTypeFile);
            var criteria = new BMPCriteria(m_appPath);
            criteria.LoadBMPCriteria(criteria.SitingToolCriteriaFile);
            var form = new FrmBMPSitingCriteria { ArcGISApplication = m_app, BMPCriteria = criteria, SelectedBMPType = selected, Settings = settings };
            m_forms.Add(form);
            form.Show();
            return form;
        }

        /// <summary>Closes the forms the test showed, also after a failure.</summary>
        public void Dispose()
        {
            foreach (Form form in m_forms) form.Dispose();
        }

        private BMPobj Saved(string bmp)
        {
            var criteria = new BMPCriteria(m_appPath);
            criteria.LoadBMPCriteria(criteria.SitingToolCriteriaFile);
            return criteria.GetOneBMP(bmp);
        }

        private static T Control<T>(Form form, string name) where T : Control
        {
            return TestSupport.Control<T>(form, name);
        }

        [Fact]
        public void EditedCriteriaAreSavedAndShownAgain()
        {
            var messages = TestSupport.Run(() =>
            {
                FrmBMPSitingCriteria form = ShowForm();
                Control<CheckBox>(form, "chkRB").Checked = true;
                Control<TextBox>(form, "txtDC_RB").Text = "20-200";
                Control<CheckBox>(form, "chkLO").Checked = true;
                Control<ComboBox>(form, "cmbDC_LO").SelectedIndex = 1;
                // The edits stay with Bioretention while another practice is shown and saved.
                Control<ComboBox>(form, "cmbBMPType").SelectedItem = "Vegetated Swale";
                Control<Button>(form, "cmdSave").PerformClick();
            });

            Assert.Empty(messages);
            BMPobj saved = Saved("Bioretention");
            Assert.Equal(new[] { "1", "20-200", "1", "1" }, new[] { saved.DC_RB_State, saved.DC_RB, saved.DC_LO_State, saved.DC_LO });

            var shown = new List<object>();
            messages = TestSupport.Run(() =>
            {
                FrmBMPSitingCriteria form = ShowForm();
                shown.AddRange(new object[] { Control<CheckBox>(form, "chkRB").Checked, Control<TextBox>(form, "txtDC_RB").Text, Control<CheckBox>(form, "chkLO").Checked, Control<ComboBox>(form, "cmbDC_LO").Text });
            });
            Assert.Empty(messages);
            Assert.Equal(new object[] { true, "20-200", true, "Private" }, shown);
        }

        [Theory]
        [InlineData("chkDA", "txtDC_DA", "1-5", "drainage area")]
        [InlineData("chkSB", "txtDC_SB", "", "stream buffer")]
        [InlineData("chkHG", "txtDC_HG", "D-A", "hydrologic soil group")]
        public void SaveRefusesABadCriterionWithItsMessage(string check, string box, string value, string criterion)
        {
            var messages = TestSupport.Run(() =>
            {
                FrmBMPSitingCriteria form = ShowForm();
                Control<CheckBox>(form, check).Checked = true;
                Control<TextBox>(form, box).Text = value;
                Control<Button>(form, "cmdSave").PerformClick();
            });

            Assert.Equal(new[] { "The " + criterion + " criterion of Bioretention is not valid: \"" + value + "\"." }, messages);
            Assert.False(File.Exists(new BMPCriteria(m_appPath).SitingToolCriteriaFile));
        }

        [Fact]
        public void SlopeWeightsStoredInTheDialogReachThePracticesCriteria()
        {
            bool linkShown = false, buttonShown = true;
            var messages = TestSupport.Run(() =>
            {
                FrmBMPSitingCriteria form = ShowForm();
                Control<Button>(form, "cmdOpenCriteriaWeight_DS").PerformClick();
                linkShown = Control<LinkLabel>(form, "lnkCriteriaStored_DS").Visible;
                buttonShown = Control<Button>(form, "cmdOpenCriteriaWeight_DS").Visible;
                Control<Button>(form, "cmdSave").PerformClick();
            }, dialog =>
            {
                if (!(dialog is FrmWeightCriteria)) return;
                Control<CheckBox>(dialog, "chkCriteria").Checked = true;
                Control<TextBox>(dialog, "criteria0").Text = "<5";
                Control<TextBox>(dialog, "weight0").Text = "8";
                Control<TextBox>(dialog, "criteria1").Text = "<10";
                Control<TextBox>(dialog, "weight1").Text = "3";
                Control<Button>(dialog, "button1").PerformClick();
            });

            Assert.Empty(messages);
            Assert.True(linkShown);
            Assert.False(buttonShown);
            BMPobj saved = Saved("Bioretention");
            Assert.Equal(new[] { "1", "<5:8;<10:3" }, new[] { saved.DC_DS_Weight_State, saved.DC_DS_Weight });
        }
    }
}
