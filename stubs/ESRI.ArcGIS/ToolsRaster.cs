// Stand-in for the geoprocessing tools' raster work (see Tools.cs): Copy Raster on the raster
// datasets of Raster.cs.
using System.Globalization;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Geoprocessor
{
    internal static partial class Tools
    {
        /// <summary>
        /// Copies the raster dataset at inRaster ("folder/name", either separator) to
        /// outRasterDataset, replacing an existing one, and writes the "name.aux.xml" sidecar
        /// (the band statistics) beside the output, as ArcGIS does.
        /// </summary>
        internal static void CopyRasterDataset(string inRaster, string outRasterDataset)
        {
            string inFolder, inName, outFolder, outName;
            Store.Split(inRaster, out inFolder, out inName);
            Store.Split(outRasterDataset, out outFolder, out outName);
            var raster = (Raster)Workspace.Open(inFolder, WorkspaceKind.Raster).OpenRasterDataset(inName).CreateDefaultRaster();
            raster.SaveAs(outName, Workspace.Open(outFolder, WorkspaceKind.Raster), "GRID");
            var data = raster.Values.Where(v => !double.IsNaN(v)).ToList();
            string stats = "";
            if (data.Count > 0)
            {
                double mean = data.Average(), sd = System.Math.Sqrt(data.Average(v => (v - mean) * (v - mean)));
                stats = string.Format(CultureInfo.InvariantCulture,
                    "      <MDI key=\"STATISTICS_MINIMUM\">{0:R}</MDI>\n      <MDI key=\"STATISTICS_MAXIMUM\">{1:R}</MDI>\n      <MDI key=\"STATISTICS_MEAN\">{2:R}</MDI>\n      <MDI key=\"STATISTICS_STDDEV\">{3:R}</MDI>\n",
                    data.Min(), data.Max(), mean, sd);
            }
            File.WriteAllText(Store.Norm(outFolder) + "/" + outName + ".aux.xml",
                "<PAMDataset>\n  <PAMRasterBand band=\"1\">\n    <Metadata>\n" + stats + "    </Metadata>\n  </PAMRasterBand>\n</PAMDataset>\n");
        }
    }
}
