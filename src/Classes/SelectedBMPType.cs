using System;
using System.Collections.Generic;
using BMPSitingTool.Common;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace BMPSitingTool.Classes
{
   public class SelectedBMPType
    {
        [System.Xml.Serialization.XmlIgnore()]
        private string _applicationPath;
        private List<string> _selectedBMP;
        public List<string> SelectedBMP
        {
            get { return _selectedBMP; }
            set { _selectedBMP = value; }
        }

        /// <summary>
        /// The path is runtime-only and is never written to the XML file.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public string ApplicationPath
        {
            get { return _applicationPath; }
            set { _applicationPath = value; }
        }

        [System.Xml.Serialization.XmlIgnore()]
        public string SelectBMPTypeFile
        {
            get
            {
                string filepath = null;
                // selected BMP list path
                filepath = Path.GetDirectoryName(ApplicationPath) + "\\" + Resource.SelectedBMP + Resource.XMLFileExt;
                return filepath;
            }
            // Assigned values are discarded. The path is always derived from ApplicationPath.
            set { }
        }

        #region Public Methods

         /// <summary>
         /// XmlSerializer needs this parameterless constructor. It leaves the list and
         /// ApplicationPath null.
         /// </summary>
         public SelectedBMPType()
                  {
        }

        /// <summary> Constructor for the selected BMP type list
        /// </summary>
        /// <param name="applicationPath"></param>
        public SelectedBMPType(string applicationPath)
                {
                    _applicationPath = applicationPath;
          _selectedBMP = new List<string>();
        }
        /// <summary> Loads the selected BMP type list
        /// </summary>
        /// <param name="path"></param>
        public void LoadSelectedBMPList(string path)
        {
            try
            {
                // check that the path is valid and the file exists
                if (File.Exists(path))
                {
                    // open the selected BMP file for reading; it is closed also when reading fails.
                    using (TextReader reader = new StreamReader(path))
                    {
                        // call the serializer class.
                        XmlSerializer xs = new XmlSerializer(typeof(SelectedBMPType));

                        XmlReaderSettings settings = new XmlReaderSettings();
                        // DTDs are refused and no resolver is set, so the file cannot pull in external
                        // entities or expand DTD-defined content while it is read.
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;

                        // Deserialize the selected BMP file.  
                        SelectedBMPType o = (SelectedBMPType)xs.Deserialize(XmlReader.Create(reader, settings));                    
                        // This replaces the current list with the loaded one. It can be null if the
                        // file has no SelectedBMP element, because the deserialized object comes from
                        // the parameterless constructor.
                        _selectedBMP = o.SelectedBMP;
                        reader.Close();
                    }
                }
                else
                {
                    // A missing file clears any earlier picks to an empty list instead of keeping
                    // them.
                    _selectedBMP = new List<string>();
                }                
            }
            catch (Exception ex)
            {
                // On any failure the list keeps whatever value it had before the call.
                Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "ERROR: " + ex.Message + "\n" + ex.StackTrace);
            }
        }
        /// <summary>Saves the selected BMP type list
        /// </summary>
        /// <param name="path"></param>
        public void SaveSelectedBMPList(string path)
        {
            try
            {
                // call the serializer class.
              XmlSerializer xs = new XmlSerializer(typeof(SelectedBMPType));

              // FileMode.Create truncates an existing file, so the saved list fully replaces the
              // old one.
              using (FileStream fs = new FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                {
                    // serialize the xml file   
                    xs.Serialize(fs, this);
                    fs.Close();
                }
            }
            catch (Exception ex)
            {
                Common.Logger.WriteToLog(SitingToolBar.LOGFILE, "ERROR: " + ex.Message + "\n" + ex.StackTrace);
            }
        }
        #endregion
    }
}
