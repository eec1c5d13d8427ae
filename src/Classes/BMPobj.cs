/*
 * Holds one BMP's siting settings as plain text: for each criterion code a value, an on/off state
 * and a weight text, plus a name, type and numeric id. Every property is a bare get/set over its
 * private field with no checks or conversion, so null and any text pass through unchanged.
 * FrmWeightCriteria gets the object from BMPCriteria.GetOneBMP and uses only the DS and HG weight
 * members. It writes '1' or '0' to the weight states and 'criterion:weight' pairs joined by ';' to
 * the weight texts.
 */
using System.Runtime.InteropServices;

namespace BMPSitingTool.Classes
{
  /// <summary>
  /// COM clients create the class by this ProgId once the assembly is registered for COM interop,
  /// so changing it affects those callers.
  /// </summary>
  [ProgId("BMPobj_NET.BMPobj")]
  public class BMPobj
  {
    private string m_strBMPName;
    private int m_lngBMPID;
    private string m_strBMPType;
    private string m_DC_DA;
    private string m_DC_DS;
    private string m_DC_IMP;
    private string m_DC_HG;
    private string m_DC_WT;
    private string m_DC_RB;
    private string m_DC_BB;
    private string m_DC_SB;
    private string m_DC_LO;
    /// <summary>
    /// Each criterion has its own state string, set apart from its value. RLU has a state here but
    /// no value or weight field.
    /// </summary>
    private string m_DC_DA_State;
    private string m_DC_DS_State;
    private string m_DC_IMP_State;
    private string m_DC_HG_State;
    private string m_DC_WT_State;
    private string m_DC_RB_State;
    private string m_DC_BB_State;
    private string m_DC_SB_State;
    private string m_DC_LO_State;
    private string m_DC_RLU_State;
    /// <summary>
    /// Only DS and HG have weight states. The form stores '1' when its checkbox is checked and '0'
    /// otherwise. On load it treats anything but exactly '1', null included, as unchecked.
    /// </summary>
    private string m_DC_DS_Weight_State;
    private string m_DC_HG_Weight_State;
    //*****for weighted criteria only
    private string m_DC_DA_Weight;
    /// <summary>
    /// The DS and HG weights hold text such as '&lt;5:3;&lt;10:7', with no trailing ';'. An empty
    /// string means no row had both a criterion and a weight.
    /// </summary>
    private string m_DC_DS_Weight;
    private string m_DC_IMP_Weight;
    private string m_DC_HG_Weight;
    private string m_DC_WT_Weight;
    private string m_DC_RB_Weight;
    private string m_DC_SB_Weight;
    private string m_DC_BB_Weight;
    private string m_DC_LO_Weight;
    /// <summary>
    /// Every string starts null and the id starts at 0. COM activation through the ProgId needs
    /// this public parameterless constructor.
    /// </summary>
    public BMPobj()
    {
    }

    public string BMPName
    {
      get
      {
        return m_strBMPName;
      }
      set
      {
        m_strBMPName = value;
      }
    }
    public string BMPType
    {
      get
      {
        return m_strBMPType;
      }
      set
      {
        m_strBMPType = value;
      }
    }
    public int BMPId
    {
      get
      {
        return m_lngBMPID;
      }
      set
      {
        m_lngBMPID = value;
      }
    }
    public string DC_DA
    {
      get
      {
        return m_DC_DA;
      }
      set
      {
        m_DC_DA = value;
      }
    }
    public string DC_DS
    {
      get
      {
        return m_DC_DS;
      }
      set
      {
        m_DC_DS = value;
      }
    }
    public string DC_HG
    {
      get
      {
        return m_DC_HG;
      }
      set
      {
        m_DC_HG = value;
      }
    }
    public string DC_IMP
    {
      get
      {
        return m_DC_IMP;
      }
      set
      {
        m_DC_IMP = value;
      }
    }
    public string DC_WT
    {
      get
      {
        return m_DC_WT;
      }
      set
      {
        m_DC_WT = value;
      }
    }
    public string DC_RB
    {
      get
      {
        return m_DC_RB;
      }
      set
      {
        m_DC_RB = value;
      }
    }
    public string DC_BB
    {
      get
      {
        return m_DC_BB;
      }
      set
      {
        m_DC_BB = value;
      }
    }
    public string DC_SB
    {
      get
      {
        return m_DC_SB;
      }
      set
      {
        m_DC_SB = value;
      }
    }
    public string DC_LO
    {
      get
      {
        return m_DC_LO;
      }
      set
      {
        m_DC_LO = value;
      }
    }
    public string DC_DA_State
    {
      get
      {
        return m_DC_DA_State;
      }
      set
      {
        m_DC_DA_State = value;
      }
    }
    public string DC_DS_State
    {
      get
      {
        return m_DC_DS_State;
      }
      set
      {
        m_DC_DS_State = value;
      }
    }
    public string DC_IMP_State
    {
      get
      {
        return m_DC_IMP_State;
      }
      set
      {
        m_DC_IMP_State = value;
      }
    }
    public string DC_HG_State
    {
      get
      {
        return m_DC_HG_State;
      }
      set
      {
        m_DC_HG_State = value;
      }
    }
    public string DC_WT_State
    {
      get
      {
        return m_DC_WT_State;
      }
      set
      {
        m_DC_WT_State = value;
      }
    }
    public string DC_RB_State
    {
      get
      {
        return m_DC_RB_State;
      }
      set
      {
        m_DC_RB_State = value;
      }
    }
    public string DC_BB_State
    {
      get
      {
        return m_DC_BB_State;
      }
      set
      {
        m_DC_BB_State = value;
      }
    }
    public string DC_SB_State
    {
      get
      {
        return m_DC_SB_State;
      }
      set
      {
        m_DC_SB_State = value;
      }
    }
    public string DC_LO_State
    {
      get
      {
        return m_DC_LO_State;
      }
      set
      {
        m_DC_LO_State = value;
      }
    }
    /// <summary>
    /// FrmWeightCriteria_Load reads this to set the checkbox. The Close handler writes it only when
    /// the form is not in HSG mode.
    /// </summary>
    public string DC_DS_Weight_State
    {
      get
      {
        return m_DC_DS_Weight_State;
      }
      set
      {
        m_DC_DS_Weight_State = value;
      }
    }
    /// <summary>
    /// This is written only in HSG mode, which is also the only path that passes the object back
    /// through SetOneBMP.
    /// </summary>
    public string DC_HG_Weight_State
    {
      get
      {
        return m_DC_HG_Weight_State;
      }
      set
      {
        m_DC_HG_Weight_State = value;
      }
    }
    /// <summary>
    /// Populate_Criteria_Weight splits this on ';' and then ':' into at most four rows, so any
    /// pairs after the fourth are not shown.
    /// </summary>
    public string DC_DS_Weight
    {
      get
      {
        return m_DC_DS_Weight;
      }
      set
      {
        m_DC_DS_Weight = value;
      }
    }
    /// <summary>
    /// Same format as DC_DS_Weight, but the form upper-cases both the criterion and the weight
    /// before storing them.
    /// </summary>
    public string DC_HG_Weight
    {
      get
      {
        return m_DC_HG_Weight;
      }
      set
      {
        m_DC_HG_Weight = value;
      }
    }

    //****** this is used for weighted criteria ******//
    public string DC_DA_Weight
    {
      get
      {
        return m_DC_DA_Weight;
      }
      set
      {
        m_DC_DA_Weight = value;
      }
    }
    public string DC_IMP_Weight
    {
      get
      {
        return m_DC_IMP_Weight;
      }
      set
      {
        m_DC_IMP_Weight = value;
      }
    }
    public string DC_WT_Weight
    {
      get
      {
        return m_DC_WT_Weight;
      }
      set
      {
        m_DC_WT_Weight = value;
      }
    }
    public string DC_RB_Weight
    {
      get
      {
        return m_DC_RB_Weight;
      }
      set
      {
        m_DC_RB_Weight = value;
      }
    }
    public string DC_SB_Weight
    {
      get
      {
        return m_DC_SB_Weight;
      }
      set
      {
        m_DC_SB_Weight = value;
      }
    }
    public string DC_BB_Weight
    {
      get
      {
        return m_DC_BB_Weight;
      }
      set
      {
        m_DC_BB_Weight = value;
      }
    }
    public string DC_LO_Weight
    {
      get
      {
        return m_DC_LO_Weight;
      }
      set
      {
        m_DC_LO_Weight = value;
      }
    }
    /// <summary>
    /// This is the only criterion exposed through a state alone.
    /// </summary>
    public string DC_RLU_State
    {
      get
      {
        return m_DC_RLU_State;
      }
      set
      {
        m_DC_RLU_State = value;
      }
    }
  }
}
