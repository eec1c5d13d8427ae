/*
 * Lets the user split the BMP types from the criteria file into an available list and a selected
 * list, and saves the selected list. The caller must set BMPCriteria and SelectedBMPType before
 * showing the form, since Load reads both files through them; Save writes the selected names back
 * through SelectedBMPType and closes. Both lists key each item by its own text, which is how Add
 * and Remove move items between them with RemoveByKey, and both are kept in ascending order after
 * every change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using BMPSitingTool.Classes;
using BMPSitingTool.Common;
using ESRI.ArcGIS.Framework;

namespace BMPSitingTool.Forms
{
    public partial class FrmSelectBMPTypes : Form
    {
        public FrmSelectBMPTypes()
        {
            InitializeComponent();

        }
        SitingToolSettings _settings = null;
        BMPCriteria _bMPCriteria = null;
        SelectedBMPType _selectedBMPType = null;
        IApplication m_application = null;
        List<String> selectedBMPTypeList;

        internal SelectedBMPType SelectedBMPType
        {
            get
            {
                return _selectedBMPType;
            }
            set
            {
                _selectedBMPType = value;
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

        public IApplication ArcGISApplication
        {
            set
            {
                m_application = value;
            }
        }
        public SitingToolSettings Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                _settings = value;
            }
        }


        /// <summary>
        /// Loads both files, fills the left list with every criteria type and the right list with
        /// the saved ones, and takes saved ones out of the left list. A failure, including unset
        /// BMPCriteria or SelectedBMPType, is shown and logged and leaves the lists as far as they
        /// got.
        /// </summary>
        private void FrmSelectBMPTypes_Load(object sender, EventArgs e)
        {
            try
            {
                _bMPCriteria.LoadBMPCriteria(_bMPCriteria.SitingToolCriteriaFile);
                ArrayList bMPTypeList = _bMPCriteria.GetBMPTypeList();
                IEnumerator eAll = bMPTypeList.GetEnumerator();

                _selectedBMPType.LoadSelectedBMPList(_selectedBMPType.SelectBMPTypeFile);
                selectedBMPTypeList = _selectedBMPType.SelectedBMP;

                 
                //initialize list
                lstBMP.Items.Clear();
                lstBMPSel.Items.Clear();

                // Details view with one header-less column sized 4 pixels under the control's
                // width, so each name shows as one row.
                lstBMP.View = View.Details;
                lstBMP.Columns.Add("Name");
                lstBMP.Columns[0].Width = lstBMP.Width - 4;
                lstBMP.HeaderStyle = ColumnHeaderStyle.None;

                lstBMPSel.View = View.Details;
                lstBMPSel.Columns.Add("Name");
                lstBMPSel.Columns[0].Width = lstBMPSel.Width - 4;
                lstBMPSel.HeaderStyle = ColumnHeaderStyle.None;

                while (eAll.MoveNext())
                {
                    lstBMP.Items.Add(eAll.Current.ToString(), eAll.Current.ToString(), "");
                }

                // A null list just leaves the selection empty.
                if (selectedBMPTypeList != null)
                {
                    foreach (String strItem in selectedBMPTypeList)
                    {
                        lstBMPSel.Items.Add(strItem, strItem, "");
                        // Each saved type is taken out of the available list, by its key, so that
                        // no type sits in both. A type no longer in the criteria is not there.
                        lstBMP.Items.RemoveByKey(strItem);
                    }
                }

                // Both lists are sorted by name after filling, as after each move.
                lstBMP.Sorting = SortOrder.Ascending;
                lstBMP.Sort();
                lstBMPSel.Sorting = SortOrder.Ascending;
                lstBMPSel.Sort();
                
            }
            catch (Exception ex)
            {
                MessageBox.Show("ERROR in FrmSelectBMPTypes_Load: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "ERROR in FrmSelectBMPTypes_Load: " + ex.Message + "\n" + ex.StackTrace);
                
            }

        }

        /// <summary>
        /// Moves every highlighted type from the available list to the selected one. Names are
        /// collected first because removing items from lstBMP while a foreach walks its Items would
        /// throw.
        /// </summary>
        private void cmdAdd_Click(object sender, EventArgs e)
        {
            ArrayList foundItemList = null;

            //add all selected item to a list.
            foundItemList = new ArrayList();
            foreach (ListViewItem lvi in lstBMP.Items)
            {
                if (lvi.Selected == true)
                    foundItemList.Add(lvi.Text);
            }

            //move the list item using the new added list
            IEnumerator ne = foundItemList.GetEnumerator();

            while (ne.MoveNext())
            {
                // The name is both key and text, which RemoveByKey here and in cmdDel_Click relies
                // on.
                lstBMPSel.Items.Add(ne.Current.ToString(), ne.Current.ToString(), "");
                lstBMP.Items.RemoveByKey(ne.Current.ToString());


            }

            //reorder list items
            lstBMP.Sorting = SortOrder.Ascending;
            lstBMP.Sort();
            lstBMPSel.Sorting = SortOrder.Ascending;
            lstBMPSel.Sort();
        }

        /// <summary>
        /// Gathers the selected list's names in display order, refuses an empty list, and otherwise
        /// saves and closes. If saving fails, the message is shown and logged, the form stays open,
        /// and SelectedBMP already holds the new list.
        /// </summary>
        private void cmdSave_Click(object sender, EventArgs e)
        {
            try
            {
                //Get selected bmp dtypes
                List<string> tempSelectedBMP = new List<string>();
                foreach (ListViewItem lvi in lstBMPSel.Items)
                {
                    tempSelectedBMP.Add(lvi.Text);
                }
                // An empty selection is not saved; the form stays open and the earlier file is
                // untouched.
                if (tempSelectedBMP.Count == 0)
                {
                    System.Windows.Forms.MessageBox.Show("Please select at least one BMP.", Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                //Save seleced bmp types to file
                _selectedBMPType.SelectedBMP = tempSelectedBMP;
                _selectedBMPType.SaveSelectedBMPList(_selectedBMPType.SelectBMPTypeFile);
                this.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error at FrmSelectBMPTypes, cmdSave_Click: " + ex.Message, Resource.BMPSitingTitle, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Logger.WriteToLog(SitingToolBar.LOGFILE, "Error at FrmSelectBMPTypes, cmdSave_Click: " + ex.Message);
            }
            
        }

        /// <summary>
        /// Wired to the selected list's event in the designer; does nothing.
        /// </summary>
        private void lstBMPSel_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Mirror of cmdAdd_Click: moves highlighted selected types back to the available list,
        /// collecting names first for the same reason.
        /// </summary>
        private void cmdDel_Click(object sender, EventArgs e)
        {
            ArrayList foundItemList = null;

            //add all selected item to a list.
            foundItemList = new ArrayList();
            foreach (ListViewItem lvi in lstBMPSel.Items)
            {
                if (lvi.Selected == true)
                    foundItemList.Add(lvi.Text);
            }

            //move the list item using the new added list
            IEnumerator ne = foundItemList.GetEnumerator();

            while (ne.MoveNext())
            {
                lstBMP.Items.Add(ne.Current.ToString(), ne.Current.ToString(), "");
                lstBMPSel.Items.RemoveByKey(ne.Current.ToString());


            }

            //reorder list items
            lstBMP.Sorting = SortOrder.Ascending;
            lstBMP.Sort();
            lstBMPSel.Sorting = SortOrder.Ascending;
            lstBMPSel.Sort();
        }

        /// <summary>
        /// Closes without saving, so moves made since the last save are lost.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Wired in the designer; does nothing.
        /// </summary>
        private void lstBMP_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
    }
}
