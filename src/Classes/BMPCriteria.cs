using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using BMPSitingTool.Common;

namespace BMPSitingTool.Classes
{
    /// <summary>
    /// The practices and their siting criteria, kept in an XML file beside the map document in the
    /// same way as SelectedBMPType. A project without its own file starts from the default criteria
    /// file that ships beside the tool.
    /// </summary>
    public class BMPCriteria
    {
        private string _applicationPath;
        private List<BMPobj> _bMPList = new List<BMPobj>();

        public List<BMPobj> BMPList
        {
            get { return _bMPList; }
            set { _bMPList = value; }
        }

        [XmlIgnore()]
        public string ApplicationPath
        {
            get { return _applicationPath; }
            set { _applicationPath = value; }
        }

        [XmlIgnore()]
        public string SitingToolCriteriaFile
        {
            get { return Path.GetDirectoryName(ApplicationPath) + "\\" + Resource.CriteriaFileName + Resource.XMLFileExt; }
        }

        /// <summary>The criteria file that ships with the tool.</summary>
        public static string DefaultCriteriaFile
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(BMPCriteria).Assembly.Location), Resource.CriteriaFileName + Resource.XMLFileExt); }
        }

        /// <summary>XmlSerializer needs this parameterless constructor.</summary>
        public BMPCriteria()
        {
        }

        public BMPCriteria(string applicationPath)
        {
            _applicationPath = applicationPath;
        }

        /// <summary>Loads the criteria file, or the shipped default when the project has none.</summary>
        public void LoadBMPCriteria(string path)
        {
            try
            {
                if (!File.Exists(path)) path = DefaultCriteriaFile;
                XmlSerializer xs = new XmlSerializer(typeof(BMPCriteria));
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                using (TextReader reader = new StreamReader(path))
                {
                    BMPCriteria o = (BMPCriteria)xs.Deserialize(XmlReader.Create(reader, settings));
                    _bMPList = o.BMPList;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(SitingToolBar.LOGFILE, "ERROR: " + ex.Message + "\n" + ex.StackTrace);
            }
        }

        public void SaveBMPCriteria(string path)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(BMPCriteria));
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite))
                {
                    xs.Serialize(fs, this);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(SitingToolBar.LOGFILE, "ERROR: " + ex.Message + "\n" + ex.StackTrace);
            }
        }

        /// <summary>The practice names, in file order.</summary>
        public ArrayList GetBMPTypeList()
        {
            ArrayList list = new ArrayList();
            foreach (BMPobj o in _bMPList)
                list.Add(o.BMPName);
            return list;
        }

        /// <summary>The named practice's criteria object itself, so edits to it are kept; null if none.</summary>
        public BMPobj GetOneBMP(string bmpName)
        {
            return _bMPList.Find(o => o.BMPName == bmpName);
        }

        public void SetOneBMP(string bmpName, BMPobj bmp)
        {
            int i = _bMPList.FindIndex(o => o.BMPName == bmpName);
            if (i >= 0)
                _bMPList[i] = bmp;
            else
                _bMPList.Add(bmp);
        }
    }
}
