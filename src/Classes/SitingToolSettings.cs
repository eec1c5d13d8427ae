using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using BMPSitingTool.Common;

namespace BMPSitingTool.Classes
{
    /// <summary>
    /// The project's inputs (map layer and table names), its result and cache folders and the DEM's
    /// z unit, kept in an XML file beside the map document in the same way as SelectedBMPType.
    /// </summary>
    public class SitingToolSettings
    {
        private string _applicationPath;

        /// <summary>
        /// Each default is an empty string, and XmlSerializer leaves a property at its default when
        /// the file has no element for it.
        /// </summary>
        public string DEMdata { get; set; } = "";
        public string Landusedata { get; set; } = "";
        public string RasterLanduseData { get; set; } = "";
        public string Roaddata { get; set; } = "";
        public string Soildata { get; set; } = "";
        public string Streamdata { get; set; } = "";
        public string Imperviousdata { get; set; } = "";
        public string WTdata { get; set; } = "";
        public string SoilTable { get; set; } = "";
        public string RasterLanduseTable { get; set; } = "";
        public string Landownerdata { get; set; } = "";
        public string WorkingfolderParent { get; set; } = "";
        public string Rasterfolder { get; set; } = "";
        /// <summary>"Meter" or "Feet": the unit of the DEM's elevations.</summary>
        public string ZUnit { get; set; } = "";

        [XmlIgnore()]
        public string ApplicationPath
        {
            get { return _applicationPath; }
            set { _applicationPath = value; }
        }

        [XmlIgnore()]
        public string SitingToolSettingsFile
        {
            // The settings file sits in the folder of ApplicationPath, not beside the tool.
            get { return Path.GetDirectoryName(ApplicationPath) + "\\" + Resource.SettingsFileName + Resource.XMLFileExt; }
        }

        /// <summary>XmlSerializer needs this parameterless constructor.</summary>
        public SitingToolSettings()
        {
        }

        public SitingToolSettings(string applicationPath)
        {
            _applicationPath = applicationPath;
        }

        /// <summary>Replaces every setting with the file's; a missing file leaves them as they are.</summary>
        public void LoadSettings(string path)
        {
            try
            {
                // Unlike the criteria, there is no fallback file. A project without one keeps
                // whatever values were already set.
                if (!File.Exists(path)) return;
                XmlSerializer xs = new XmlSerializer(typeof(SitingToolSettings));
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                // The file is read into a separate object first, so a read that throws changes
                // none of the current settings.
                SitingToolSettings o;
                using (TextReader reader = new StreamReader(path))
                {
                    o = (SitingToolSettings)xs.Deserialize(XmlReader.Create(reader, settings));
                }
                // Every serialized property must be copied here. A property added to the class but
                // not here is saved but never loaded. An element missing from the file has already
                // reset its property to an empty string.
                DEMdata = o.DEMdata;
                Landusedata = o.Landusedata;
                RasterLanduseData = o.RasterLanduseData;
                Roaddata = o.Roaddata;
                Soildata = o.Soildata;
                Streamdata = o.Streamdata;
                Imperviousdata = o.Imperviousdata;
                WTdata = o.WTdata;
                SoilTable = o.SoilTable;
                RasterLanduseTable = o.RasterLanduseTable;
                Landownerdata = o.Landownerdata;
                WorkingfolderParent = o.WorkingfolderParent;
                Rasterfolder = o.Rasterfolder;
                ZUnit = o.ZUnit;
            }
            catch (Exception ex)
            {
                Logger.WriteToLog(SitingToolBar.LOGFILE, "ERROR: " + ex.Message + "\n" + ex.StackTrace);
            }
        }

        public void SaveSettings(string path)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(SitingToolSettings));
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

        public void LogSettings()
        {
            // Lists every setting. Keep it in step with the properties when one is added or
            // removed.
            Logger.WriteToLog(SitingToolBar.LOGFILE, "Settings: DEM=" + DEMdata + ", land use=" + Landusedata + ", land use raster=" + RasterLanduseData +
                ", land use lookup table=" + RasterLanduseTable + ", roads=" + Roaddata + ", soils=" + Soildata + ", soil table=" + SoilTable +
                ", streams=" + Streamdata + ", impervious=" + Imperviousdata + ", water table=" + WTdata + ", land ownership=" + Landownerdata +
                ", result folder=" + WorkingfolderParent + ", cache folder=" + Rasterfolder + ", DEM z unit=" + ZUnit);
        }
    }
}
