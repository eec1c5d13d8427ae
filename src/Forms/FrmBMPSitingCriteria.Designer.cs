namespace BMPSitingTool.Forms
{
    partial class FrmBMPSitingCriteria
    {
        // PLACEHOLDER: to be replaced by the real designer part.
        private System.ComponentModel.IContainer components = null;
        private void InitializeComponent()
        {
            this.chkDA = new System.Windows.Forms.CheckBox();
            this.chkDS = new System.Windows.Forms.CheckBox();
            this.chkIMP = new System.Windows.Forms.CheckBox();
            this.chkHG = new System.Windows.Forms.CheckBox();
            this.chkWT = new System.Windows.Forms.CheckBox();
            this.chkRB = new System.Windows.Forms.CheckBox();
            this.chkSB = new System.Windows.Forms.CheckBox();
            this.chkBB = new System.Windows.Forms.CheckBox();
            this.chkLO = new System.Windows.Forms.CheckBox();
            this.chkRLU = new System.Windows.Forms.CheckBox();
            this.cmbDC_LO = new System.Windows.Forms.ComboBox();
            this.sitingProgressBar = new System.Windows.Forms.ProgressBar();
            this.cmbDC_LO.Items.AddRange(new object[] { "Public", "Private" });
        }
        private System.Windows.Forms.CheckBox chkDA, chkDS, chkIMP, chkHG, chkWT, chkRB, chkSB, chkBB, chkLO, chkRLU;
        private System.Windows.Forms.ComboBox cmbDC_LO;
        private System.Windows.Forms.ProgressBar sitingProgressBar;
        public bool CriteriaStored_DS_Visible { get; set; }
        public bool OpenCriteriaWeight_DS_Visible { get; set; }
        public bool CriteriaStored_HG_Visible { get; set; }
        public bool OpenCriteriaWeight_HG_Visible { get; set; }
        private bool Check_Criteria(string strBMP) { return true; }
    }
}
