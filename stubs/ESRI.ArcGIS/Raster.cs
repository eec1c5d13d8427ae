// Stand-in for ArcObjects' rasters (Geodatabase, DataSourcesRaster and Carto parts): a raster
// dataset is a folder <workspace>/<name>/ holding one ESRI ASCII grid (<name>.asc) and, for its
// spatial reference, a .prj; a raster is that grid read into memory.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IRaster { }

    public interface IRasterStorageDef { }

    public interface IRasterDataset
    {
        IRaster CreateDefaultRaster();
    }

    public interface IRasterBandCollection
    {
        IDataset SaveAs(string name, IWorkspace workspace, string format);
    }

    public interface ISaveAs2
    {
        IDataset SaveAsRasterDataset(string name, IWorkspace workspace, string format, IRasterStorageDef storageDef);
    }

    internal partial class Workspace : IRasterWorkspace2
    {
        /// <summary>
        /// Only a folder that holds an ESRI ASCII grid is found as a raster dataset here, while
        /// ArcObjects opens any raster format it supports, such as a GeoTIFF file or an ESRI GRID.
        /// </summary>
        public IRasterDataset OpenRasterDataset(string name)
        {
            string grid = RasterDataset.GridFile(Folder, name);
            if (grid == null) throw new FileNotFoundException("Raster dataset " + name + " does not exist in " + m_path + ".");
            return new RasterDataset(this, Path.GetFileName(Path.GetDirectoryName(grid)));
        }

        public bool IsWorkspace(string fileName) { return !string.IsNullOrEmpty(fileName) && Directory.Exists(Geodatabase.Store.Norm(fileName)); }

        internal bool RasterExists(string name) { return RasterDataset.GridFile(Folder, name) != null; }
    }

    /// <summary>A grid in memory: values by row from the top, NaN for NoData.</summary>
    internal class Raster : IRaster, IRasterProps, IGeoDataset, IRasterBandCollection, ISaveAs2
    {
        internal int Cols, Rows;
        internal double XMin, YMin, CellSize;
        internal double[] Values;
        internal string Prj;

        /// <summary>A grid on the same cells as this one, every cell NoData.</summary>
        internal Raster Like()
        {
            var r = new Raster { Cols = Cols, Rows = Rows, XMin = XMin, YMin = YMin, CellSize = CellSize, Prj = Prj, Values = new double[Cols * Rows] };
            for (int i = 0; i < r.Values.Length; i++) r.Values[i] = double.NaN;
            return r;
        }

        internal bool SameGrid(Raster o)
        {
            return o.Cols == Cols && o.Rows == Rows && Math.Abs(o.XMin - XMin) < CellSize / 1000 && Math.Abs(o.YMin - YMin) < CellSize / 1000 && Math.Abs(o.CellSize - CellSize) < CellSize / 1000;
        }

        /// <summary>Other's values on this grid's cells: the other cell under each cell centre.</summary>
        internal double[] Sample(Raster other)
        {
            if (SameGrid(other)) return other.Values;
            var v = new double[Cols * Rows];
            for (int r = 0; r < Rows; r++)
                for (int c = 0; c < Cols; c++)
                {
                    int oc = (int)Math.Floor((XMin + (c + 0.5) * CellSize - other.XMin) / other.CellSize);
                    int or = other.Rows - 1 - (int)Math.Floor((YMin + (Rows - r - 0.5) * CellSize - other.YMin) / other.CellSize);
                    v[r * Cols + c] = oc < 0 || or < 0 || oc >= other.Cols || or >= other.Rows ? double.NaN : other.Values[or * other.Cols + oc];
                }
            return v;
        }

        /// <summary>
        /// Cells are square in this stub, so X and Y both give the one CellSize; an ArcObjects
        /// raster can have different cell sizes in x and y.
        /// </summary>
        public IPnt MeanCellSize() { return new Point { X = CellSize, Y = CellSize }; }
        public IEnvelope Extent { get { return new Envelope { XMin = XMin, YMin = YMin, XMax = XMin + Cols * CellSize, YMax = YMin + Rows * CellSize }; } }
        /// <summary>
        /// With no .prj this gives null, whereas ArcObjects gives an unknown coordinate system
        /// object for a raster without a defined projection.
        /// </summary>
        public ISpatialReference SpatialReference { get { return Geometry.SpatialReference.FromWkt(Prj); } }

        public IDataset SaveAs(string name, IWorkspace workspace, string format) { return SaveAsRasterDataset(name, workspace, format, null); }

        /// <summary>Writes a new dataset; one already under that name is replaced.</summary>
        public IDataset SaveAsRasterDataset(string name, IWorkspace workspace, string format, IRasterStorageDef storageDef)
        {
            var ws = (Workspace)workspace;
            if (ws.RasterExists(name)) ((IDataset)ws.OpenRasterDataset(name)).Delete();
            Write(ws.Folder + "/" + name);
            Geodatabase.Store.Bump(Geodatabase.Store.Key(ws.Folder, name));
            return (IDataset)ws.OpenRasterDataset(name);
        }

        /// <summary>Writes the grid as folder/name.asc (and its .prj) in the dataset folder.</summary>
        internal void Write(string folder)
        {
            Directory.CreateDirectory(folder);
            string name = Path.GetFileName(folder);
            double nodata = -9999;
            while (Values.Contains(nodata)) nodata *= 10;
            var sb = new StringBuilder();
            sb.Append("ncols ").Append(Cols).Append("\nnrows ").Append(Rows)
              .Append("\nxllcorner ").Append(XMin.ToString("R", CultureInfo.InvariantCulture))
              .Append("\nyllcorner ").Append(YMin.ToString("R", CultureInfo.InvariantCulture))
              .Append("\ncellsize ").Append(CellSize.ToString("R", CultureInfo.InvariantCulture))
              .Append("\nNODATA_value ").Append(nodata.ToString("R", CultureInfo.InvariantCulture)).Append('\n');
            for (int r = 0; r < Rows; r++)
            {
                for (int c = 0; c < Cols; c++)
                {
                    double v = Values[r * Cols + c];
                    if (c > 0) sb.Append(' ');
                    sb.Append((double.IsNaN(v) ? nodata : v).ToString("R", CultureInfo.InvariantCulture));
                }
                sb.Append('\n');
            }
            File.WriteAllText(folder + "/" + name + ".asc", sb.ToString());
            if (!string.IsNullOrWhiteSpace(Prj)) File.WriteAllText(folder + "/" + name + ".prj", Prj);
        }

        internal static Raster Read(string grid, string prj)
        {
            var r = new Raster { Prj = prj == null ? null : File.ReadAllText(prj).Trim() };
            string[] tokens = File.ReadAllText(grid).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            double nodata = double.NaN;
            bool centre = false;
            int i = 0;
            for (; i + 1 < tokens.Length && char.IsLetter(tokens[i][0]); i += 2)
            {
                double v = double.Parse(tokens[i + 1], CultureInfo.InvariantCulture);
                switch (tokens[i].ToLowerInvariant())
                {
                    case "ncols": r.Cols = (int)v; break;
                    case "nrows": r.Rows = (int)v; break;
                    case "xllcorner": r.XMin = v; break;
                    case "yllcorner": r.YMin = v; break;
                    case "xllcenter": r.XMin = v; centre = true; break;
                    case "yllcenter": r.YMin = v; centre = true; break;
                    case "cellsize": r.CellSize = v; break;
                    case "nodata_value": nodata = v; break;
                    default: throw new InvalidDataException("Unknown grid header " + tokens[i] + " in " + grid + ".");
                }
            }
            if (centre) { r.XMin -= r.CellSize / 2; r.YMin -= r.CellSize / 2; }
            if (r.Cols <= 0 || r.Rows <= 0 || r.CellSize <= 0 || tokens.Length - i != r.Cols * r.Rows)
                throw new InvalidDataException("Grid " + grid + " is not a valid ESRI ASCII grid.");
            r.Values = new double[r.Cols * r.Rows];
            for (int k = 0; k < r.Values.Length; k++)
            {
                double v = double.Parse(tokens[i + k], CultureInfo.InvariantCulture);
                r.Values[k] = v == nodata ? double.NaN : v;
            }
            return r;
        }

        /// <summary>The grid behind a raster or a raster dataset handed to an operation.</summary>
        internal static Raster Of(object data)
        {
            var r = data as Raster;
            if (r != null) return r;
            var ds = data as RasterDataset;
            if (ds != null) return (Raster)ds.CreateDefaultRaster();
            throw new ArgumentException("The input is not a raster.");
        }
    }

    /// <summary>A raster dataset: a folder in a raster workspace holding a grid.</summary>
    internal class RasterDataset : IRasterDataset, IDataset, IGeoDataset
    {
        private readonly Workspace m_workspace;
        private string m_name;
        private int m_generation;

        internal RasterDataset(Workspace workspace, string name)
        {
            m_workspace = workspace;
            m_name = name;
            m_generation = Geodatabase.Store.Generation(Key);
        }

        private string Key { get { return Geodatabase.Store.Key(m_workspace.Folder, m_name); } }

        /// <summary>The grid file of the dataset folder name in folder (names match ignoring case); null if none.</summary>
        internal static string GridFile(string folder, string name)
        {
            string dir = Geodatabase.Store.Find(folder, Geodatabase.Store.Norm(name));
            if (dir == null || !Directory.Exists(dir)) return null;
            return Geodatabase.Store.Find(dir, Path.GetFileName(dir) + ".asc") ?? Directory.GetFiles(dir, "*.asc").Select(Geodatabase.Store.Norm).FirstOrDefault();
        }

        /// <summary>False once the dataset was deleted or made anew.</summary>
        internal bool Exists { get { return Geodatabase.Store.Generation(Key) == m_generation && m_workspace.RasterExists(m_name); } }

        public IRaster CreateDefaultRaster()
        {
            string grid = GridFile(m_workspace.Folder, m_name);
            if (grid == null) throw new FileNotFoundException("Raster dataset " + m_name + " does not exist.");
            string dir = Path.GetDirectoryName(grid);
            string prj = Geodatabase.Store.Find(dir, m_name + ".prj") ?? Directory.GetFiles(dir, "*.prj").FirstOrDefault();
            return Raster.Read(grid, prj);
        }

        public ISpatialReference SpatialReference { get { return ((Raster)CreateDefaultRaster()).SpatialReference; } }
        public IEnvelope Extent { get { return ((Raster)CreateDefaultRaster()).Extent; } }

        public string Name { get { return m_name; } }
        public string BrowseName { get { return m_name; } }
        public IWorkspace Workspace { get { return m_workspace; } }

        public IName FullName
        {
            get { return new DatasetName { Name = m_name, WorkspaceName = new WorkspaceName { PathName = m_workspace.PathName, WorkspaceFactoryProgID = "esriDataSourcesRaster.RasterWorkspaceFactory.1" } }; }
        }

        public bool CanDelete() { return true; }

        /// <summary>Removes the dataset folder and the sidecar files (name.aux.xml, ...) beside it.</summary>
        public void Delete()
        {
            string dir = Geodatabase.Store.Find(m_workspace.Folder, m_name);
            if (dir != null && Directory.Exists(dir)) Directory.Delete(dir, true);
            Geodatabase.Store.DeleteFiles(m_workspace.Folder, m_name);
        }

        public bool CanCopy() { return true; }

        public IName Copy(string copyName, IWorkspace copyWorkspace)
        {
            return ((IDataset)((Raster)CreateDefaultRaster()).SaveAs(copyName, copyWorkspace, "GRID")).FullName;
        }

        public bool CanRename() { return true; }

        public void Rename(string name)
        {
            if (m_workspace.RasterExists(name)) throw new IOException("Cannot rename " + m_name + ": " + name + " already exists.");
            var raster = (Raster)CreateDefaultRaster();
            Delete();
            raster.Write(m_workspace.Folder + "/" + name);
            m_name = name;
            Geodatabase.Store.Bump(Key);
            m_generation = Geodatabase.Store.Generation(Key);
        }
    }
}

namespace ESRI.ArcGIS.DataSourcesRaster
{
    using ESRI.ArcGIS.Geodatabase;

    public interface IRasterProps
    {
        IPnt MeanCellSize();
        IEnvelope Extent { get; }
        ISpatialReference SpatialReference { get; }
    }

    public interface IRasterWorkspace
    {
        IRasterDataset OpenRasterDataset(string name);
        bool IsWorkspace(string fileName);
    }

    public interface IRasterWorkspace2 : IRasterWorkspace { }
}

namespace ESRI.ArcGIS.Carto
{
    using ESRI.ArcGIS.Geodatabase;

    public interface IRasterLayer : ILayer
    {
        IRaster Raster { get; }
        void CreateFromDataset(IRasterDataset rasterDataset);
    }

    /// <summary>A layer showing a raster dataset; it goes invalid once the dataset is deleted or made anew.</summary>
    public class RasterLayer : IRasterLayer, IDataLayer
    {
        private RasterDataset m_dataset;
        private Raster m_raster;

        public string Name { get; set; }
        public bool Visible { get; set; }
        public bool Valid { get { return m_dataset != null && m_dataset.Exists; } }
        public IEnvelope AreaOfInterest { get { return m_dataset == null ? null : ((Raster)Raster).Extent; } }
        public IRaster Raster { get { return m_raster ?? (m_raster = m_dataset == null ? null : (Raster)m_dataset.CreateDefaultRaster()); } }
        public IName DataSourceName { get { return m_dataset == null ? null : m_dataset.FullName; } }

        public void CreateFromDataset(IRasterDataset rasterDataset)
        {
            m_dataset = (RasterDataset)rasterDataset;
            m_raster = null;
            if (string.IsNullOrEmpty(Name)) Name = m_dataset.Name;
        }
    }

    public class RasterLayerClass : RasterLayer { }
}
