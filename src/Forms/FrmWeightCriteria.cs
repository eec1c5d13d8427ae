/*
 * Edits up to four criterion/weight rows for one BMP type, in DS or HG mode chosen by IsHSG.
 * Callers set BMPCriteria, BMPType and IsHSG before showing the form, because Load fetches the
 * BMPobj at once. Load sets the checkbox from the stored weight state and fills the rows by
 * parsing the stored weight text. Close validates, updates two visibility flags on the parent
 * FrmBMPSitingCriteria, writes the rows back as 'criterion:weight;...' plus a '1'/'0' state, and
 * closes the form. With the parameterless constructor the parent is null, so Close lands in its
 * catch block before saving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BMPSitingTool.Classes;
using BMPSitingTool.Common;
using ESRI.ArcGIS.Framework;

namespace BMPSitingTool.Forms
{
  public class FrmWeightCriteria : Form
  {
    private CheckBox chkCriteria;
    private TextBox criteria0;
    private TextBox criteria1;
    private TextBox criteria2;
    private TextBox criteria3;
    private Label label1;
    private Label label2;
    private TextBox weight0;
    private TextBox weight1;
    private TextBox weight2;
    private TextBox weight3;
    private Button button1;
    private ToolTip toolTip1;

    private Label label3;
    private Label label4;
    private Label label5;
    private Label label6;
    /// <summary>
    /// Supplies and stores the edited BMPobj. If it is null when Load runs, the GetOneBMP call
    /// throws.
    /// </summary>
    private BMPCriteria _bMPCriteria;
    /// <summary>
    /// True selects the HG members of the BMPobj for every read and write; false selects the DS
    /// members.
    /// </summary>
    private bool isHSG;
    private string bMPType;
    private FrmBMPSitingCriteria _frmBMPSitingCriteria;
    private System.ComponentModel.IContainer components = null;
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out four rows at matching heights. Only chkCriteria and criteria0 get change handlers,
    /// and both handlers are empty.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.chkCriteria = new System.Windows.Forms.CheckBox();
      this.criteria0 = new System.Windows.Forms.TextBox();
      this.criteria1 = new System.Windows.Forms.TextBox();
      this.criteria2 = new System.Windows.Forms.TextBox();
      this.criteria3 = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.weight0 = new System.Windows.Forms.TextBox();
      this.weight1 = new System.Windows.Forms.TextBox();
      this.weight2 = new System.Windows.Forms.TextBox();
      this.weight3 = new System.Windows.Forms.TextBox();
      this.button1 = new System.Windows.Forms.Button();
      this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
      this.label3 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label5 = new System.Windows.Forms.Label();
      this.label6 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // chkCriteria
      // 
      this.chkCriteria.AutoSize = true;
      this.chkCriteria.Location = new System.Drawing.Point(18, 13);
      this.chkCriteria.Name = "chkCriteria";
      this.chkCriteria.Size = new System.Drawing.Size(117, 17);
      this.chkCriteria.TabIndex = 0;
      this.chkCriteria.Text = "Consider As Criteria";
      this.chkCriteria.UseVisualStyleBackColor = true;
      this.chkCriteria.CheckedChanged += new System.EventHandler(this.chkCriteria_CheckedChanged);
      // 
      // criteria0
      // 
      this.criteria0.Location = new System.Drawing.Point(34, 73);
      this.criteria0.Name = "criteria0";
      this.criteria0.Size = new System.Drawing.Size(139, 20);
      this.criteria0.TabIndex = 1;
      this.criteria0.TextChanged += new System.EventHandler(this.criteria0_TextChanged);
      // 
      // criteria1
      // 
      this.criteria1.Location = new System.Drawing.Point(34, 105);
      this.criteria1.Name = "criteria1";
      this.criteria1.Size = new System.Drawing.Size(139, 20);
      this.criteria1.TabIndex = 2;
      // 
      // criteria2
      // 
      this.criteria2.Location = new System.Drawing.Point(34, 137);
      this.criteria2.Name = "criteria2";
      this.criteria2.Size = new System.Drawing.Size(139, 20);
      this.criteria2.TabIndex = 3;
      // 
      // criteria3
      // 
      this.criteria3.Location = new System.Drawing.Point(34, 168);
      this.criteria3.Name = "criteria3";
      this.criteria3.Size = new System.Drawing.Size(139, 20);
      this.criteria3.TabIndex = 4;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(34, 45);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(39, 13);
      this.label1.TabIndex = 5;
      this.label1.Text = "Criteria";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(200, 45);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(71, 13);
      this.label2.TabIndex = 6;
      this.label2.Text = "Weight (0-10)";
      // 
      // weight0
      // 
      this.weight0.Location = new System.Drawing.Point(203, 73);
      this.weight0.Name = "weight0";
      this.weight0.Size = new System.Drawing.Size(68, 20);
      this.weight0.TabIndex = 7;
      // 
      // weight1
      // 
      this.weight1.Location = new System.Drawing.Point(203, 104);
      this.weight1.Name = "weight1";
      this.weight1.Size = new System.Drawing.Size(68, 20);
      this.weight1.TabIndex = 8;
      // 
      // weight2
      // 
      this.weight2.Location = new System.Drawing.Point(203, 137);
      this.weight2.Name = "weight2";
      this.weight2.Size = new System.Drawing.Size(68, 20);
      this.weight2.TabIndex = 9;
      // 
      // weight3
      // 
      this.weight3.Location = new System.Drawing.Point(203, 167);
      this.weight3.Name = "weight3";
      this.weight3.Size = new System.Drawing.Size(68, 20);
      this.weight3.TabIndex = 10;
      // 
      // button1
      // 
      this.button1.Location = new System.Drawing.Point(203, 203);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(68, 23);
      this.button1.TabIndex = 11;
      this.button1.Text = "Close";
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(16, 75);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(16, 13);
      this.label3.TabIndex = 12;
      this.label3.Text = "1.";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(16, 106);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(16, 13);
      this.label4.TabIndex = 13;
      this.label4.Text = "2.";
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(16, 138);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(16, 13);
      this.label5.TabIndex = 14;
      this.label5.Text = "3.";
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(16, 169);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(16, 13);
      this.label6.TabIndex = 15;
      this.label6.Text = "4.";
      // 
      // FrmWeightCriteria
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(298, 242);
      this.Controls.Add(this.label6);
      this.Controls.Add(this.label5);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.button1);
      this.Controls.Add(this.weight3);
      this.Controls.Add(this.weight2);
      this.Controls.Add(this.weight1);
      this.Controls.Add(this.weight0);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.criteria3);
      this.Controls.Add(this.criteria2);
      this.Controls.Add(this.criteria1);
      this.Controls.Add(this.criteria0);
      this.Controls.Add(this.chkCriteria);
      this.Name = "FrmWeightCriteria";
      this.Text = "BMP Siting Criteria";
      this.Load += new System.EventHandler(this.FrmWeightCriteria_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    public bool IsHSG
    {
      get
      {
        return isHSG;
      }
      set
      {
        isHSG = value;
      }
    }
    public string BMPType
    {
      get
      {
        return bMPType;
      }
      set
      {
        bMPType = value;
      }
    }
    internal BMPCriteria BMPCriteria
    {
      get
      {
        return _bMPCriteria;
      }
      set
      {
        _bMPCriteria = value;
      }
    }
    public FrmWeightCriteria()
    {
      InitializeComponent();
    }
    public FrmWeightCriteria(FrmBMPSitingCriteria frmBMPSitingCriteria)
    {
      _frmBMPSitingCriteria = frmBMPSitingCriteria;
      InitializeComponent();
    }
    /// <summary>
    /// Joins, in row order, only the rows with both a criterion and a weight, so incomplete rows
    /// leave no gap. Example: '&lt;5'/'2', a blank row, then '&lt;15'/'8' give '&lt;5:2;&lt;15:8'.
    /// In HSG mode 'a'/'3' becomes 'A:3'.
    /// </summary>
    private void WriteCriteriaWeightText()
    {
      BMPobj oneBmpObj = _bMPCriteria.GetOneBMP(bMPType);
      string criteriaWeightText = null;
      criteriaWeightText = "";
      //test for null
      if ((!string.IsNullOrEmpty(criteria0.Text) & !string.IsNullOrEmpty(weight0.Text)))
      {
        if (!isHSG)
        {
          criteriaWeightText = criteriaWeightText + criteria0.Text + ":" + weight0.Text + ";";
        }
        else
        {
          criteriaWeightText = criteriaWeightText + criteria0.Text.ToUpper() + ":" + weight0.Text.ToUpper() + ";";
        }
      }
      if ((!string.IsNullOrEmpty(criteria1.Text) & !string.IsNullOrEmpty(weight1.Text)))
      {
        if (!isHSG)
        {
          criteriaWeightText = criteriaWeightText + criteria1.Text + ":" + weight1.Text + ";";
        }
        else
        {
          criteriaWeightText = criteriaWeightText + criteria1.Text.ToUpper() + ":" + weight1.Text.ToUpper() + ";";
        }
      }
      if ((!string.IsNullOrEmpty(criteria2.Text) & !string.IsNullOrEmpty(weight2.Text)))
      {
        if (!isHSG)
        {
          criteriaWeightText = criteriaWeightText + criteria2.Text + ":" + weight2.Text + ";";
        }
        else
        {
          criteriaWeightText = criteriaWeightText + criteria2.Text.ToUpper() + ":" + weight2.Text.ToUpper() + ";";
        }
      }
      if ((!string.IsNullOrEmpty(criteria3.Text) & !string.IsNullOrEmpty(weight3.Text)))
      {
        if (!isHSG)
        {
          criteriaWeightText = criteriaWeightText + criteria3.Text + ":" + weight3.Text + ";";
        }
        else
        {
          criteriaWeightText = criteriaWeightText + criteria3.Text.ToUpper() + ":" + weight3.Text.ToUpper() + ";";
        }
      }
      // Cuts the final ';'. The guard keeps Substring from receiving -1 when no row was complete,
      // so an empty string is stored instead.
      if (criteriaWeightText.Length > 0)
      {
        criteriaWeightText = criteriaWeightText.Substring(0, criteriaWeightText.Length - 1);
      }
      // Only the HSG branch passes the object back through SetOneBMP. The DS branch only sets
      // properties on the object that GetOneBMP returned.
      if (!isHSG)
      {
        if (chkCriteria.CheckState == CheckState.Checked)
        { oneBmpObj.DC_DS_Weight_State = "1"; }
        else
        { oneBmpObj.DC_DS_Weight_State = "0"; }
        oneBmpObj.DC_DS_Weight = criteriaWeightText;
      }
      else
      {
        if (chkCriteria.CheckState == CheckState.Checked)
        { oneBmpObj.DC_HG_Weight_State = "1"; }
        else
        { oneBmpObj.DC_HG_Weight_State = "0"; }
        oneBmpObj.DC_HG_Weight = criteriaWeightText;
        _bMPCriteria.SetOneBMP(bMPType, oneBmpObj);
      }

    }
    /// <summary>
    /// Ranges are checked only when the box is checked, and only on complete rows; unchecked
    /// weights are saved unchecked. The first weight out of range gets focus and a message, and the
    /// handler returns without closing. Convert.ToInt16 throws on text such as '2.5' or '40000',
    /// which lands in the catch, so nothing is saved but the form still closes.
    /// </summary>
    private void button1_Click(object sender, EventArgs e)
    {
      try
      {
        //validate weight if it is between 0-10
        if (chkCriteria.CheckState == CheckState.Checked)
        {
          if ((!string.IsNullOrEmpty(criteria0.Text) & !string.IsNullOrEmpty(weight0.Text)))
          {
            // Both ends are accepted: '0' and '10' pass, '11' and '-1' fail.
            if ((System.Convert.ToInt16(weight0.Text) < 0 | System.Convert.ToInt16(weight0.Text) > 10))
            {
              weight0.Focus();
              MessageBox.Show(this, "Weight value should be 0-10.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
              return;
            }
          }
          if ((!string.IsNullOrEmpty(criteria1.Text) & !string.IsNullOrEmpty(weight1.Text)))
          {
            if ((System.Convert.ToInt16(weight1.Text) < 0 | System.Convert.ToInt16(weight1.Text) > 10))
            {
              weight1.Focus();
              MessageBox.Show(this, "Weight value should be 0-10.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
              return;
            }
          }
          if ((!string.IsNullOrEmpty(criteria2.Text) & !string.IsNullOrEmpty(weight2.Text)))
          {
            if ((System.Convert.ToInt16(weight2.Text) < 0 | System.Convert.ToInt16(weight2.Text) > 10))
            {
              weight2.Focus();
              MessageBox.Show(this, "Weight value should be 0-10.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
              return;
            }
          }
          if ((!string.IsNullOrEmpty(criteria3.Text) & !string.IsNullOrEmpty(weight3.Text)))
          {
            if ((System.Convert.ToInt16(weight3.Text) < 0 | System.Convert.ToInt16(weight3.Text) > 10))
            {
              weight3.Focus();
              MessageBox.Show(this, "Weight value should be 0-10.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
              return;
            }
          }
        }

        // Checked sets the parent's CriteriaStored flag for the current mode true and its
        // OpenCriteriaWeight flag false; unchecked swaps them. These run before the save, so they
        // stay set even if saving throws.
        if (isHSG)
        {
          if (chkCriteria.CheckState == CheckState.Checked)
          {
            _frmBMPSitingCriteria.CriteriaStored_HG_Visible = true;
            _frmBMPSitingCriteria.OpenCriteriaWeight_HG_Visible = false;
          }
          else
          {
            _frmBMPSitingCriteria.CriteriaStored_HG_Visible = false;
            _frmBMPSitingCriteria.OpenCriteriaWeight_HG_Visible = true;
          }
        }
        else
        {
          if (chkCriteria.CheckState == CheckState.Checked)
          {
            _frmBMPSitingCriteria.CriteriaStored_DS_Visible = true;
            _frmBMPSitingCriteria.OpenCriteriaWeight_DS_Visible = false;
          }
          else
          {
            _frmBMPSitingCriteria.CriteriaStored_DS_Visible = false;
            _frmBMPSitingCriteria.OpenCriteriaWeight_DS_Visible = true;
          }
        }

        WriteCriteriaWeightText();
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, "Error at FrmWeightCriteria, button1_Click: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
        Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at FrmWeightCriteria, button1_Click: " + ex.Message);
      }
      // Reached after success or after an exception, but never after a failed range check.
      this.Close();
    }
    /// <summary>
    /// Reverses WriteCriteriaWeightText. For example, '&lt;5:2;&lt;15:8' fills rows 1 and 2 and
    /// leaves rows 3 and 4 as they are, so gaps left when saving come back packed upward.
    /// </summary>
    private void Populate_Criteria_Weight()
    {
      string criteriaWeightText = null;
      string[] sCriteriaWeight = null;
      string[] weightPair = null;
      int iCriteria = 0;

      BMPobj oneBmpObj = _bMPCriteria.GetOneBMP(bMPType);
      //*****this is used for weighted criteria
      if (!isHSG)
      {
        if ((!string.IsNullOrEmpty(oneBmpObj.DC_DS_Weight)))
        {
          criteriaWeightText = oneBmpObj.DC_DS_Weight;
        }
      }
      else
      {
        if (isHSG)
        {
          if ((!string.IsNullOrEmpty(oneBmpObj.DC_HG_Weight)))
          {
            criteriaWeightText = oneBmpObj.DC_HG_Weight;
          }
        }
        else
          criteriaWeightText = "";
      }
      // Without this return, "".Split gives one empty element whose ':' split has no index 1, so
      // the row assignment below would throw.
      if (string.IsNullOrEmpty(criteriaWeightText))
      {
        return;
      }
      sCriteriaWeight = criteriaWeightText.Split(';');
      // Element count, that is the number of ';' plus one. For example, '<5:2;<15:8' gives 2.
      iCriteria = sCriteriaWeight.GetUpperBound(0) - sCriteriaWeight.GetLowerBound(0) + 1;
      if (iCriteria > 0)
      {
        // A pair with no ':' throws on weightPair[1]; with more than one ':' only the first two
        // parts are used.
        weightPair = sCriteriaWeight[0].Split(':');
        criteria0.Text = weightPair[0];
        weight0.Text = weightPair[1];
      }
      if (iCriteria > 1)
      {
        weightPair = sCriteriaWeight[1].Split(':');
        criteria1.Text = weightPair[0];
        weight1.Text = weightPair[1];
      }
      if (iCriteria > 2)
      {
        weightPair = sCriteriaWeight[2].Split(':');
        criteria2.Text = weightPair[0];
        weight2.Text = weightPair[1];
      }
      if (iCriteria > 3)
      {
        weightPair = sCriteriaWeight[3].Split(':');
        criteria3.Text = weightPair[0];
        weight3.Text = weightPair[1];
      }
    }
    /// <summary>
    /// Setting CheckState raises CheckedChanged, whose handler does nothing, so rows are filled
    /// afterwards unaffected.
    /// </summary>
    private void FrmWeightCriteria_Load(object sender, EventArgs e)
    {
      //**** this is used for weighted criteria
      BMPobj oneBmpObj = _bMPCriteria.GetOneBMP(bMPType);
      if (!isHSG)
      {
        if (oneBmpObj.DC_DS_Weight_State == "1")
        { chkCriteria.CheckState = CheckState.Checked; }
        else
        { chkCriteria.CheckState = CheckState.Unchecked; }

        // Only DS mode gets these fixed hint texts; they don't restrict what can be typed.
        toolTip1.SetToolTip(this.criteria0, "<5");
        toolTip1.SetToolTip(this.criteria1, "<10");
        toolTip1.SetToolTip(this.criteria2, "<15");
        toolTip1.SetToolTip(this.criteria3, ">=15");
      }
      else
      {
        if (isHSG)
        {
          if (oneBmpObj.DC_HG_Weight_State == "1")
          { chkCriteria.CheckState = CheckState.Checked; }
          else
          { chkCriteria.CheckState = CheckState.Unchecked; }
          // In HSG mode the criterion text can come only from the stored HG weight. With nothing
          // stored these boxes stay empty, and no row can then be saved.
          criteria0.ReadOnly = true;
          criteria1.ReadOnly = true;
          criteria2.ReadOnly = true;
          criteria3.ReadOnly = true;
        }
      }
      Populate_Criteria_Weight();
    }
    private void criteria0_TextChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Empty, so changing the checkbox takes effect only when Close is clicked.
    /// </summary>
    private void chkCriteria_CheckedChanged(object sender, EventArgs e)
    {

    }
  }
}
