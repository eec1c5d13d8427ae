namespace BMPSitingTool.Forms
{
    partial class FrmBMPSitingCriteria
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.cmbBMPType = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkDA = new System.Windows.Forms.CheckBox();
            this.txtDC_DA = new System.Windows.Forms.TextBox();
            this.chkDS = new System.Windows.Forms.CheckBox();
            this.txtDC_DS = new System.Windows.Forms.TextBox();
            this.cmdOpenCriteriaWeight_DS = new System.Windows.Forms.Button();
            this.lnkCriteriaStored_DS = new System.Windows.Forms.LinkLabel();
            this.chkIMP = new System.Windows.Forms.CheckBox();
            this.txtDC_IMP = new System.Windows.Forms.TextBox();
            this.chkHG = new System.Windows.Forms.CheckBox();
            this.txtDC_HG = new System.Windows.Forms.TextBox();
            this.cmdOpenCriteriaWeight_HG = new System.Windows.Forms.Button();
            this.lnkCriteriaStored_HG = new System.Windows.Forms.LinkLabel();
            this.chkWT = new System.Windows.Forms.CheckBox();
            this.txtDC_WT = new System.Windows.Forms.TextBox();
            this.chkRB = new System.Windows.Forms.CheckBox();
            this.txtDC_RB = new System.Windows.Forms.TextBox();
            this.chkSB = new System.Windows.Forms.CheckBox();
            this.txtDC_SB = new System.Windows.Forms.TextBox();
            this.chkBB = new System.Windows.Forms.CheckBox();
            this.txtDC_BB = new System.Windows.Forms.TextBox();
            this.chkLO = new System.Windows.Forms.CheckBox();
            this.cmbDC_LO = new System.Windows.Forms.ComboBox();
            this.chkRLU = new System.Windows.Forms.CheckBox();
            this.sitingProgressBar = new System.Windows.Forms.ProgressBar();
            this.cmdSave = new System.Windows.Forms.Button();
            this.cmdRun = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "BMP Type";
            // 
            // cmbBMPType
            // 
            this.cmbBMPType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBMPType.FormattingEnabled = true;
            this.cmbBMPType.Location = new System.Drawing.Point(90, 15);
            this.cmbBMPType.Name = "cmbBMPType";
            this.cmbBMPType.Size = new System.Drawing.Size(240, 21);
            this.cmbBMPType.TabIndex = 1;
            this.cmbBMPType.SelectedIndexChanged += new System.EventHandler(this.cmbBMPType_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 50);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Criteria";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(227, 50);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(136, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Value (e.g. <5, >2, 10-100)";
            // 
            // chkDA
            // 
            this.chkDA.AutoSize = true;
            this.chkDA.Location = new System.Drawing.Point(20, 72);
            this.chkDA.Name = "chkDA";
            this.chkDA.Size = new System.Drawing.Size(144, 17);
            this.chkDA.TabIndex = 4;
            this.chkDA.Text = "Drainage area (acres)";
            this.chkDA.UseVisualStyleBackColor = true;
            // 
            // txtDC_DA
            // 
            this.txtDC_DA.Location = new System.Drawing.Point(230, 70);
            this.txtDC_DA.Name = "txtDC_DA";
            this.txtDC_DA.Size = new System.Drawing.Size(100, 20);
            this.txtDC_DA.TabIndex = 5;
            // 
            // chkDS
            // 
            this.chkDS.AutoSize = true;
            this.chkDS.Location = new System.Drawing.Point(20, 100);
            this.chkDS.Name = "chkDS";
            this.chkDS.Size = new System.Drawing.Size(72, 17);
            this.chkDS.TabIndex = 6;
            this.chkDS.Text = "Slope (%)";
            this.chkDS.UseVisualStyleBackColor = true;
            // 
            // txtDC_DS
            // 
            this.txtDC_DS.Location = new System.Drawing.Point(230, 98);
            this.txtDC_DS.Name = "txtDC_DS";
            this.txtDC_DS.Size = new System.Drawing.Size(100, 20);
            this.txtDC_DS.TabIndex = 7;
            // 
            // cmdOpenCriteriaWeight_DS
            // 
            this.cmdOpenCriteriaWeight_DS.Location = new System.Drawing.Point(340, 96);
            this.cmdOpenCriteriaWeight_DS.Name = "cmdOpenCriteriaWeight_DS";
            this.cmdOpenCriteriaWeight_DS.Size = new System.Drawing.Size(80, 23);
            this.cmdOpenCriteriaWeight_DS.TabIndex = 8;
            this.cmdOpenCriteriaWeight_DS.Text = "Weights...";
            this.cmdOpenCriteriaWeight_DS.UseVisualStyleBackColor = true;
            this.cmdOpenCriteriaWeight_DS.Click += new System.EventHandler(this.cmdOpenCriteriaWeight_DS_Click);
            // 
            // lnkCriteriaStored_DS
            // 
            this.lnkCriteriaStored_DS.AutoSize = true;
            this.lnkCriteriaStored_DS.Location = new System.Drawing.Point(340, 101);
            this.lnkCriteriaStored_DS.Name = "lnkCriteriaStored_DS";
            this.lnkCriteriaStored_DS.Size = new System.Drawing.Size(78, 13);
            this.lnkCriteriaStored_DS.TabIndex = 9;
            this.lnkCriteriaStored_DS.TabStop = true;
            this.lnkCriteriaStored_DS.Text = "Weights stored";
            this.lnkCriteriaStored_DS.Visible = false;
            this.lnkCriteriaStored_DS.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCriteriaStored_DS_LinkClicked);
            // 
            // chkIMP
            // 
            this.chkIMP.AutoSize = true;
            this.chkIMP.Location = new System.Drawing.Point(20, 128);
            this.chkIMP.Name = "chkIMP";
            this.chkIMP.Size = new System.Drawing.Size(102, 17);
            this.chkIMP.TabIndex = 10;
            this.chkIMP.Text = "Impervious (%)";
            this.chkIMP.UseVisualStyleBackColor = true;
            // 
            // txtDC_IMP
            // 
            this.txtDC_IMP.Location = new System.Drawing.Point(230, 126);
            this.txtDC_IMP.Name = "txtDC_IMP";
            this.txtDC_IMP.Size = new System.Drawing.Size(100, 20);
            this.txtDC_IMP.TabIndex = 11;
            // 
            // chkHG
            // 
            this.chkHG.AutoSize = true;
            this.chkHG.Location = new System.Drawing.Point(20, 156);
            this.chkHG.Name = "chkHG";
            this.chkHG.Size = new System.Drawing.Size(144, 17);
            this.chkHG.TabIndex = 12;
            this.chkHG.Text = "Hydrologic soil group";
            this.chkHG.UseVisualStyleBackColor = true;
            // 
            // txtDC_HG
            // 
            this.txtDC_HG.Location = new System.Drawing.Point(230, 154);
            this.txtDC_HG.Name = "txtDC_HG";
            this.txtDC_HG.Size = new System.Drawing.Size(100, 20);
            this.txtDC_HG.TabIndex = 13;
            // 
            // cmdOpenCriteriaWeight_HG
            // 
            this.cmdOpenCriteriaWeight_HG.Location = new System.Drawing.Point(340, 152);
            this.cmdOpenCriteriaWeight_HG.Name = "cmdOpenCriteriaWeight_HG";
            this.cmdOpenCriteriaWeight_HG.Size = new System.Drawing.Size(80, 23);
            this.cmdOpenCriteriaWeight_HG.TabIndex = 14;
            this.cmdOpenCriteriaWeight_HG.Text = "Weights...";
            this.cmdOpenCriteriaWeight_HG.UseVisualStyleBackColor = true;
            this.cmdOpenCriteriaWeight_HG.Click += new System.EventHandler(this.cmdOpenCriteriaWeight_HG_Click);
            // 
            // lnkCriteriaStored_HG
            // 
            this.lnkCriteriaStored_HG.AutoSize = true;
            this.lnkCriteriaStored_HG.Location = new System.Drawing.Point(340, 157);
            this.lnkCriteriaStored_HG.Name = "lnkCriteriaStored_HG";
            this.lnkCriteriaStored_HG.Size = new System.Drawing.Size(78, 13);
            this.lnkCriteriaStored_HG.TabIndex = 15;
            this.lnkCriteriaStored_HG.TabStop = true;
            this.lnkCriteriaStored_HG.Text = "Weights stored";
            this.lnkCriteriaStored_HG.Visible = false;
            this.lnkCriteriaStored_HG.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkCriteriaStored_HG_LinkClicked);
            // 
            // chkWT
            // 
            this.chkWT.AutoSize = true;
            this.chkWT.Location = new System.Drawing.Point(20, 184);
            this.chkWT.Name = "chkWT";
            this.chkWT.Size = new System.Drawing.Size(150, 17);
            this.chkWT.TabIndex = 16;
            this.chkWT.Text = "Water table depth (ft)";
            this.chkWT.UseVisualStyleBackColor = true;
            // 
            // txtDC_WT
            // 
            this.txtDC_WT.Location = new System.Drawing.Point(230, 182);
            this.txtDC_WT.Name = "txtDC_WT";
            this.txtDC_WT.Size = new System.Drawing.Size(100, 20);
            this.txtDC_WT.TabIndex = 17;
            // 
            // chkRB
            // 
            this.chkRB.AutoSize = true;
            this.chkRB.Location = new System.Drawing.Point(20, 212);
            this.chkRB.Name = "chkRB";
            this.chkRB.Size = new System.Drawing.Size(114, 17);
            this.chkRB.TabIndex = 18;
            this.chkRB.Text = "Road buffer (ft)";
            this.chkRB.UseVisualStyleBackColor = true;
            // 
            // txtDC_RB
            // 
            this.txtDC_RB.Location = new System.Drawing.Point(230, 210);
            this.txtDC_RB.Name = "txtDC_RB";
            this.txtDC_RB.Size = new System.Drawing.Size(100, 20);
            this.txtDC_RB.TabIndex = 19;
            // 
            // chkSB
            // 
            this.chkSB.AutoSize = true;
            this.chkSB.Location = new System.Drawing.Point(20, 240);
            this.chkSB.Name = "chkSB";
            this.chkSB.Size = new System.Drawing.Size(126, 17);
            this.chkSB.TabIndex = 20;
            this.chkSB.Text = "Stream buffer (ft)";
            this.chkSB.UseVisualStyleBackColor = true;
            // 
            // txtDC_SB
            // 
            this.txtDC_SB.Location = new System.Drawing.Point(230, 238);
            this.txtDC_SB.Name = "txtDC_SB";
            this.txtDC_SB.Size = new System.Drawing.Size(100, 20);
            this.txtDC_SB.TabIndex = 21;
            // 
            // chkBB
            // 
            this.chkBB.AutoSize = true;
            this.chkBB.Location = new System.Drawing.Point(20, 268);
            this.chkBB.Name = "chkBB";
            this.chkBB.Size = new System.Drawing.Size(138, 17);
            this.chkBB.TabIndex = 22;
            this.chkBB.Text = "Building buffer (ft)";
            this.chkBB.UseVisualStyleBackColor = true;
            // 
            // txtDC_BB
            // 
            this.txtDC_BB.Location = new System.Drawing.Point(230, 266);
            this.txtDC_BB.Name = "txtDC_BB";
            this.txtDC_BB.Size = new System.Drawing.Size(100, 20);
            this.txtDC_BB.TabIndex = 23;
            // 
            // chkLO
            // 
            this.chkLO.AutoSize = true;
            this.chkLO.Location = new System.Drawing.Point(20, 296);
            this.chkLO.Name = "chkLO";
            this.chkLO.Size = new System.Drawing.Size(102, 17);
            this.chkLO.TabIndex = 24;
            this.chkLO.Text = "Land ownership";
            this.chkLO.UseVisualStyleBackColor = true;
            // 
            // cmbDC_LO
            // 
            this.cmbDC_LO.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDC_LO.FormattingEnabled = true;
            this.cmbDC_LO.Items.AddRange(new object[] {
            "Public",
            "Private"});
            this.cmbDC_LO.Location = new System.Drawing.Point(230, 293);
            this.cmbDC_LO.Name = "cmbDC_LO";
            this.cmbDC_LO.Size = new System.Drawing.Size(100, 21);
            this.cmbDC_LO.TabIndex = 25;
            // 
            // chkRLU
            // 
            this.chkRLU.AutoSize = true;
            this.chkRLU.Location = new System.Drawing.Point(20, 324);
            this.chkRLU.Name = "chkRLU";
            this.chkRLU.Size = new System.Drawing.Size(204, 17);
            this.chkRLU.TabIndex = 26;
            this.chkRLU.Text = "Land use raster (suitable uses)";
            this.chkRLU.UseVisualStyleBackColor = true;
            // 
            // sitingProgressBar
            // 
            this.sitingProgressBar.Location = new System.Drawing.Point(20, 360);
            this.sitingProgressBar.Name = "sitingProgressBar";
            this.sitingProgressBar.Size = new System.Drawing.Size(400, 18);
            this.sitingProgressBar.TabIndex = 27;
            this.sitingProgressBar.Visible = false;
            // 
            // cmdSave
            // 
            this.cmdSave.Location = new System.Drawing.Point(90, 392);
            this.cmdSave.Name = "cmdSave";
            this.cmdSave.Size = new System.Drawing.Size(80, 24);
            this.cmdSave.TabIndex = 28;
            this.cmdSave.Text = "Save";
            this.cmdSave.UseVisualStyleBackColor = true;
            this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
            // 
            // cmdRun
            // 
            this.cmdRun.Location = new System.Drawing.Point(180, 392);
            this.cmdRun.Name = "cmdRun";
            this.cmdRun.Size = new System.Drawing.Size(80, 24);
            this.cmdRun.TabIndex = 29;
            this.cmdRun.Text = "Run";
            this.cmdRun.UseVisualStyleBackColor = true;
            this.cmdRun.Click += new System.EventHandler(this.cmdRun_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Location = new System.Drawing.Point(270, 392);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(80, 24);
            this.cmdClose.TabIndex = 30;
            this.cmdClose.Text = "Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // FrmBMPSitingCriteria
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(440, 432);
            this.Controls.Add(this.cmdClose);
            this.Controls.Add(this.cmdRun);
            this.Controls.Add(this.cmdSave);
            this.Controls.Add(this.sitingProgressBar);
            this.Controls.Add(this.chkRLU);
            this.Controls.Add(this.cmbDC_LO);
            this.Controls.Add(this.chkLO);
            this.Controls.Add(this.txtDC_BB);
            this.Controls.Add(this.chkBB);
            this.Controls.Add(this.txtDC_SB);
            this.Controls.Add(this.chkSB);
            this.Controls.Add(this.txtDC_RB);
            this.Controls.Add(this.chkRB);
            this.Controls.Add(this.txtDC_WT);
            this.Controls.Add(this.chkWT);
            this.Controls.Add(this.lnkCriteriaStored_HG);
            this.Controls.Add(this.cmdOpenCriteriaWeight_HG);
            this.Controls.Add(this.txtDC_HG);
            this.Controls.Add(this.chkHG);
            this.Controls.Add(this.txtDC_IMP);
            this.Controls.Add(this.chkIMP);
            this.Controls.Add(this.lnkCriteriaStored_DS);
            this.Controls.Add(this.cmdOpenCriteriaWeight_DS);
            this.Controls.Add(this.txtDC_DS);
            this.Controls.Add(this.chkDS);
            this.Controls.Add(this.txtDC_DA);
            this.Controls.Add(this.chkDA);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbBMPType);
            this.Controls.Add(this.label1);
            this.Name = "FrmBMPSitingCriteria";
            this.Text = "BMP Siting Criteria";
            this.Load += new System.EventHandler(this.FrmBMPSitingCriteria_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cmbBMPType;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox chkDA;
        private System.Windows.Forms.TextBox txtDC_DA;
        private System.Windows.Forms.CheckBox chkDS;
        private System.Windows.Forms.TextBox txtDC_DS;
        private System.Windows.Forms.Button cmdOpenCriteriaWeight_DS;
        private System.Windows.Forms.LinkLabel lnkCriteriaStored_DS;
        private System.Windows.Forms.CheckBox chkIMP;
        private System.Windows.Forms.TextBox txtDC_IMP;
        private System.Windows.Forms.CheckBox chkHG;
        private System.Windows.Forms.TextBox txtDC_HG;
        private System.Windows.Forms.Button cmdOpenCriteriaWeight_HG;
        private System.Windows.Forms.LinkLabel lnkCriteriaStored_HG;
        private System.Windows.Forms.CheckBox chkWT;
        private System.Windows.Forms.TextBox txtDC_WT;
        private System.Windows.Forms.CheckBox chkRB;
        private System.Windows.Forms.TextBox txtDC_RB;
        private System.Windows.Forms.CheckBox chkSB;
        private System.Windows.Forms.TextBox txtDC_SB;
        private System.Windows.Forms.CheckBox chkBB;
        private System.Windows.Forms.TextBox txtDC_BB;
        private System.Windows.Forms.CheckBox chkLO;
        private System.Windows.Forms.ComboBox cmbDC_LO;
        private System.Windows.Forms.CheckBox chkRLU;
        private System.Windows.Forms.ProgressBar sitingProgressBar;
        private System.Windows.Forms.Button cmdSave;
        private System.Windows.Forms.Button cmdRun;
        private System.Windows.Forms.Button cmdClose;
    }
}
