// Stand-in for ArcMap (the host program): opens a map document and hands itself to the toolbar's
// commands as the application. A map document here is a plain text file:
//   units Feet                      the map's units (an esriUnits name without "esri")
//   layer <name> <path>             a feature layer (.shp) or raster layer (a grid folder)
//   table <name> <path>             a standalone table (.dbf)
// Paths are relative to the document's folder; layers are listed top first; '#' starts a comment.
using System;
using System.Collections.Generic;
using System.IO;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ArcMap
{
    public class ArcMapApplication : IApplication, IMxApplication, ITemplates
    {
        private readonly List<string> m_templates = new List<string>();

        public MxDocument MxDocument { get; private set; }
        public IDocument Document { get { return MxDocument; } }
        public ITemplates Templates { get { return this; } }
        public int Count { get { return m_templates.Count; } }
        public string get_Item(int index) { return m_templates[index]; }

        /// <summary>Opens the map document at path: its title, its templates and its focus map.</summary>
        public static ArcMapApplication Open(string path)
        {
            path = Path.GetFullPath(path);
            string folder = Path.GetDirectoryName(path);
            var app = new ArcMapApplication { MxDocument = new MxDocument(Path.GetFileName(path)) };
            app.m_templates.Add(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Normal.mxt"));
            app.m_templates.Add(path);

            IMap map = app.MxDocument.FocusMap;
            var layers = new List<ILayer>();
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] parts = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "units")
                {
                    map.MapUnits = (esriUnits)Enum.Parse(typeof(esriUnits), "esri" + parts[1], true);
                    continue;
                }
                string data = Path.GetFullPath(Path.Combine(folder, parts[2]));
                string dataFolder = Path.GetDirectoryName(data), dataName = Path.GetFileName(data);
                if (parts[0] == "table")
                {
                    var workspace = (IFeatureWorkspace)new ShapefileWorkspaceFactory().OpenFromFile(dataFolder, 0);
                    ((IStandaloneTableCollection)map).AddStandaloneTable(new StandaloneTable { Name = parts[1], Table = workspace.OpenTable(Path.GetFileNameWithoutExtension(dataName)) });
                }
                else if (dataName.EndsWith(".shp", StringComparison.OrdinalIgnoreCase))
                {
                    var workspace = (IFeatureWorkspace)new ShapefileWorkspaceFactory().OpenFromFile(dataFolder, 0);
                    layers.Add(new FeatureLayer { FeatureClass = workspace.OpenFeatureClass(Path.GetFileNameWithoutExtension(dataName)), Name = parts[1], Visible = true });
                }
                else
                {
                    var workspace = (IRasterWorkspace)new RasterWorkspaceFactory().OpenFromFile(dataFolder, 0);
                    var layer = new RasterLayer();
                    layer.CreateFromDataset(workspace.OpenRasterDataset(dataName));
                    layer.Name = parts[1];
                    layer.Visible = true;
                    layers.Add(layer);
                }
            }
            // The map puts each added layer on top, so the document's list is added bottom first.
            for (int i = layers.Count - 1; i >= 0; i--) map.AddLayer(layers[i]);
            return app;
        }
    }
}
