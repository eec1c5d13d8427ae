// Stand-in for Spatial Analyst (ESRI.ArcGIS.SpatialAnalyst, GeoAnalyst): map algebra, surface,
// hydrology and conversion operations, done for real on the grids of Raster.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.GeoAnalyst
{
    public enum esriRasterEnvSettingEnum { esriRasterEnvMinOf = 1, esriRasterEnvMaxOf = 2, esriRasterEnvValue = 3 }

    public enum esriGeoAnalysisSlopeEnum { esriGeoAnalysisSlopeDegrees = 1, esriGeoAnalysisSlopePercentrise = 2 }

    public interface IRasterAnalysisEnvironment
    {
        IWorkspace OutWorkspace { get; set; }
        ISpatialReference OutSpatialReference { get; set; }
        IGeoDataset Mask { get; set; }
        void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData);
        void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider);
    }

    public interface IRasterAnalysisGlobalEnvironment
    {
        bool AvoidDataConversion { get; set; }
    }

    public interface ISurfaceOp
    {
        IGeoDataset Slope(IGeoDataset geoDataset, esriGeoAnalysisSlopeEnum slopeType, ref object zFactor);
    }

    public interface IConversionOp
    {
        IGeoDataset RasterDataToPolygonFeatureData(IGeoDataset geoDataset, IWorkspace outWorkspace, string outName, bool simplify);
    }

    public class RasterSurfaceOp : ISurfaceOp, IRasterAnalysisGlobalEnvironment
    {
        /// <summary>
        /// AvoidDataConversion is only stored and changes nothing in this stub; in ArcObjects it
        /// controls whether inputs are first converted to ESRI GRID for the analysis.
        /// </summary>
        public bool AvoidDataConversion { get; set; }

        /// <summary>Horn's slope; a neighbour off the grid or NoData takes the centre cell's value.</summary>
        public IGeoDataset Slope(IGeoDataset geoDataset, esriGeoAnalysisSlopeEnum slopeType, ref object zFactor)
        {
            Raster dem = Raster.Of(geoDataset), slope = dem.Like();
            double zf = Grids.IsMissing(zFactor) ? 1 : Convert.ToDouble(zFactor, CultureInfo.InvariantCulture);
            for (int r = 0; r < dem.Rows; r++)
                for (int c = 0; c < dem.Cols; c++)
                {
                    double e = dem.Values[r * dem.Cols + c];
                    if (double.IsNaN(e)) continue;
                    Func<int, int, double> z = (dr, dc) =>
                    {
                        int rr = r + dr, cc = c + dc;
                        double v = rr < 0 || cc < 0 || rr >= dem.Rows || cc >= dem.Cols ? double.NaN : dem.Values[rr * dem.Cols + cc];
                        return double.IsNaN(v) ? e : v;
                    };
                    double dzdx = (z(-1, 1) + 2 * z(0, 1) + z(1, 1) - z(-1, -1) - 2 * z(0, -1) - z(1, -1)) / (8 * dem.CellSize);
                    double dzdy = (z(1, -1) + 2 * z(1, 0) + z(1, 1) - z(-1, -1) - 2 * z(-1, 0) - z(-1, 1)) / (8 * dem.CellSize);
                    double rise = zf * Math.Sqrt(dzdx * dzdx + dzdy * dzdy);
                    slope.Values[r * dem.Cols + c] = slopeType == esriGeoAnalysisSlopeEnum.esriGeoAnalysisSlopeDegrees ? Math.Atan(rise) * 180 / Math.PI : 100 * rise;
                }
            return slope;
        }
    }

    public class RasterSurfaceOpClass : RasterSurfaceOp { }

    public class RasterConversionOp : IConversionOp
    {
        /// <summary>
        /// One polygon (field GRIDCODE) per 4-connected zone of cells of equal integer value, NoData
        /// left out, written as a shapefile. Polygons follow the cell edges (no simplifying).
        /// </summary>
        public IGeoDataset RasterDataToPolygonFeatureData(IGeoDataset geoDataset, IWorkspace outWorkspace, string outName, bool simplify)
        {
            Raster g = Raster.Of(geoDataset);
            int n = g.Values.Length;
            var zone = Enumerable.Repeat(-1, n).ToArray();
            var zoneValue = new List<int>();
            var stack = new Stack<int>();
            for (int start = 0; start < n; start++)
            {
                if (zone[start] >= 0 || double.IsNaN(g.Values[start])) continue;
                // A floating-point cell value is truncated toward zero here, so 2.7 joins zone
                // value 2 and -1.5 joins -1, and the conversion goes ahead; ArcGIS requires an
                // integer raster for raster-to-polygon conversion.
                int value = (int)g.Values[start], id = zoneValue.Count;
                zoneValue.Add(value);
                zone[start] = id;
                stack.Push(start);
                while (stack.Count > 0)
                {
                    int i = stack.Pop(), r = i / g.Cols, c = i % g.Cols;
                    foreach (int k in new[] { 0, 2, 4, 6 })
                    {
                        int rr = r + Grids.DR[k], cc = c + Grids.DC[k], j = rr * g.Cols + cc;
                        if (rr < 0 || cc < 0 || rr >= g.Rows || cc >= g.Cols || zone[j] >= 0 || double.IsNaN(g.Values[j]) || (int)g.Values[j] != value) continue;
                        zone[j] = id;
                        stack.Push(j);
                    }
                }
            }
            // Each zone is the union of its runs of cells along the rows.
            var parts = zoneValue.Select(v => new List<Nts.Geometry>()).ToList();
            for (int r = 0; r < g.Rows; r++)
                for (int c = 0; c < g.Cols;)
                {
                    int id = zone[r * g.Cols + c], end = c + 1;
                    while (end < g.Cols && zone[r * g.Cols + end] == id) end++;
                    if (id >= 0)
                    {
                        double y0 = g.YMin + (g.Rows - r - 1) * g.CellSize, y1 = g.YMin + (g.Rows - r) * g.CellSize;
                        parts[id].Add(Geo.Factory.ToGeometry(new Nts.Envelope(g.XMin + c * g.CellSize, g.XMin + end * g.CellSize, y0, y1)));
                    }
                    c = end;
                }
            var fc = new FeatureClass(((Workspace)outWorkspace).Folder, outName, esriGeometryType.esriGeometryPolygon) { Prj = g.Prj };
            fc.FieldList.Add(new Field("ID", esriFieldType.esriFieldTypeInteger, 9));
            fc.FieldList.Add(new Field("GRIDCODE", esriFieldType.esriFieldTypeInteger, 9));
            int idField = fc.FindField("ID"), codeField = fc.FindField("GRIDCODE");
            for (int id = 0; id < parts.Count; id++)
            {
                Row row = fc.AddFeature(NetTopologySuite.Operation.Union.UnaryUnionOp.Union(parts[id]));
                row.Values[idField] = id + 1;
                row.Values[codeField] = zoneValue[id];
            }
            fc.SaveNew();
            return fc;
        }
    }

    /// <summary>The cell neighbourhood, the analysis environment and the hydrology algorithms.</summary>
    internal static class Grids
    {
        /// <summary>Row and column steps of the eight neighbours, in the order of the D8 codes 1, 2, 4, ... 128 (E, SE, S, SW, W, NW, N, NE).</summary>
        internal static readonly int[] DR = { 0, 1, 1, 1, 0, -1, -1, -1 }, DC = { 1, 1, 0, -1, -1, -1, 0, 1 };

        internal static readonly int[] Codes = { 1, 2, 4, 8, 16, 32, 64, 128 };

        internal static bool IsMissing(object o) { return o == null || o is Missing; }

        /// <summary>The neighbour k of cell i, or -1 off the grid.</summary>
        internal static int Neighbour(Raster g, int i, int k)
        {
            int r = i / g.Cols + DR[k], c = i % g.Cols + DC[k];
            return r < 0 || c < 0 || r >= g.Rows || c >= g.Cols ? -1 : r * g.Cols + c;
        }

        /// <summary>Applies the environment to an output: NoData where the mask is, the output spatial reference.</summary>
        internal static Raster Finish(Raster result, IGeoDataset mask, ISpatialReference outSpatialReference)
        {
            if (mask != null)
            {
                double[] m = result.Sample(Raster.Of(mask));
                for (int i = 0; i < m.Length; i++) if (double.IsNaN(m[i])) result.Values[i] = double.NaN;
            }
            var sr = outSpatialReference as SpatialReference;
            if (sr != null) result.Prj = sr.Wkt;
            return result;
        }

        /// <summary>Priority-flood sink filling; a sink deeper than zLimit (if given) stays as it is.</summary>
        internal static Raster Fill(Raster dem, object zLimit)
        {
            Raster f = dem.Like();
            Array.Copy(dem.Values, f.Values, f.Values.Length);
            var closed = new bool[f.Values.Length];
            var open = new SortedSet<Tuple<double, int>>();
            for (int i = 0; i < f.Values.Length; i++)
            {
                if (double.IsNaN(f.Values[i])) continue;
                for (int k = 0; k < 8; k++)
                {
                    int j = Neighbour(f, i, k);
                    if (j < 0 || double.IsNaN(f.Values[j])) { closed[i] = true; open.Add(Tuple.Create(f.Values[i], i)); break; }
                }
            }
            while (open.Count > 0)
            {
                var cell = open.Min;
                open.Remove(cell);
                for (int k = 0; k < 8; k++)
                {
                    int j = Neighbour(f, cell.Item2, k);
                    if (j < 0 || closed[j] || double.IsNaN(f.Values[j])) continue;
                    closed[j] = true;
                    f.Values[j] = Math.Max(f.Values[j], cell.Item1);
                    open.Add(Tuple.Create(f.Values[j], j));
                }
            }
            if (IsMissing(zLimit)) return f;
            double limit = Convert.ToDouble(zLimit, CultureInfo.InvariantCulture);
            var seen = new bool[f.Values.Length];
            for (int s = 0; s < f.Values.Length; s++)
            {
                if (seen[s] || !(f.Values[s] > dem.Values[s])) continue;
                var sink = new List<int> { s };
                seen[s] = true;
                for (int q = 0; q < sink.Count; q++)
                    for (int k = 0; k < 8; k++)
                    {
                        int j = Neighbour(f, sink[q], k);
                        if (j >= 0 && !seen[j] && f.Values[j] > dem.Values[j]) { seen[j] = true; sink.Add(j); }
                    }
                if (sink.Max(i => f.Values[i] - dem.Values[i]) > limit)
                    foreach (int i in sink) f.Values[i] = dem.Values[i];
            }
            return f;
        }

        /// <summary>
        /// D8: each cell's code points to its steepest downhill neighbour (drop over distance). Flat
        /// cells drain toward the nearest cell of their flat that has a way out; edge cells flow out
        /// when forced or when nothing lies below them.
        /// </summary>
        internal static Raster FlowDirection(Raster dem, bool forceFlowAtEdge)
        {
            Raster d = dem.Like();
            double[] z = dem.Values;
            var dir = new int[z.Length];
            var queue = new Queue<int>();
            for (int i = 0; i < z.Length; i++)
            {
                if (double.IsNaN(z[i])) continue;
                int r = i / dem.Cols, c = i % dem.Cols;
                int outR = r == 0 ? -1 : r == dem.Rows - 1 ? 1 : 0, outC = c == 0 ? -1 : c == dem.Cols - 1 ? 1 : 0;
                bool edge = outR != 0 || outC != 0;
                double best = 0;
                if (!(edge && forceFlowAtEdge))
                    for (int k = 0; k < 8; k++)
                    {
                        int j = Neighbour(dem, i, k);
                        if (j < 0 || double.IsNaN(z[j])) continue;
                        double drop = (z[i] - z[j]) / (k % 2 == 0 ? 1 : Math.Sqrt(2));
                        if (drop > best) { best = drop; dir[i] = 1 << k; }
                    }
                if (dir[i] == 0 && edge) dir[i] = 1 << Enumerable.Range(0, 8).First(k => DR[k] == outR && DC[k] == outC);
                if (dir[i] != 0) queue.Enqueue(i);
            }
            while (queue.Count > 0)
            {
                int i = queue.Dequeue();
                for (int k = 0; k < 8; k++)
                {
                    int j = Neighbour(dem, i, k);
                    if (j < 0 || dir[j] != 0 || z[j] != z[i]) continue;
                    dir[j] = 1 << ((k + 4) % 8);
                    queue.Enqueue(j);
                }
            }
            for (int i = 0; i < z.Length; i++)
            {
                if (double.IsNaN(z[i])) continue;
                if (dir[i] == 0)
                {
                    // A pit: it drains to its lowest neighbour, as a one-cell sink does in ArcGIS.
                    double low = double.PositiveInfinity;
                    for (int k = 0; k < 8; k++)
                    {
                        int j = Neighbour(dem, i, k);
                        if (j >= 0 && z[j] < low) { low = z[j]; dir[i] = 1 << k; }
                    }
                }
                d.Values[i] = dir[i];
            }
            return d;
        }

        /// <summary>Each cell's count (or weight sum) of the cells that drain through it, itself excluded.</summary>
        internal static Raster FlowAccumulation(Raster dir, object weight)
        {
            Raster acc = dir.Like();
            int n = dir.Values.Length;
            double[] w = IsMissing(weight) ? null : dir.Sample(Raster.Of(weight));
            var down = new int[n];
            var upstream = new int[n];
            for (int i = 0; i < n; i++)
            {
                down[i] = -1;
                if (double.IsNaN(dir.Values[i])) continue;
                acc.Values[i] = 0;
                int k = Array.IndexOf(Codes, (int)dir.Values[i]);
                int j = k < 0 ? -1 : Neighbour(dir, i, k);
                if (j >= 0 && !double.IsNaN(dir.Values[j])) { down[i] = j; upstream[j]++; }
            }
            var ready = new Queue<int>(Enumerable.Range(0, n).Where(i => !double.IsNaN(dir.Values[i]) && upstream[i] == 0));
            while (ready.Count > 0)
            {
                int i = ready.Dequeue(), j = down[i];
                if (j < 0) continue;
                double wi = w == null ? 1 : (double.IsNaN(w[i]) ? 0 : w[i]);
                acc.Values[j] += acc.Values[i] + wi;
                if (--upstream[j] == 0) ready.Enqueue(j);
            }
            return acc;
        }
    }

    /// <summary>
    /// Evaluates a Map Algebra expression cell by cell: [name] bound rasters, numbers, + - * /,
    /// comparisons (&lt; &gt; &lt;= &gt;= == = &lt;&gt; !=), and/&amp;, or/|, parentheses, Int() and
    /// con(c1, v1, c2, v2, ..., else). NoData in gives NoData out.
    /// </summary>
    internal class MapAlgebra
    {
        private static readonly Regex s_token = new Regex(@"\s*(\[[^\]]*\]|(?:\d+\.?\d*|\.\d+)(?:[eE][+-]?\d+)?|[A-Za-z_]\w*|<=|>=|==|<>|!=|[<>=&|(),+\-*/])\s*");
        private readonly List<string> m_tokens = new List<string>();
        private readonly Dictionary<string, Raster> m_bound;
        private readonly Raster m_grid;
        private int m_pos;

        private MapAlgebra(string expression, Dictionary<string, Raster> bound)
        {
            int at = 0;
            foreach (Match m in s_token.Matches(expression))
            {
                if (m.Index != at) break;
                m_tokens.Add(m.Groups[1].Value);
                at += m.Length;
            }
            if (at != expression.Length) throw new ArgumentException("Map Algebra cannot read \"" + expression.Substring(at) + "\" in " + expression + ".");
            m_bound = bound;
            string first = m_tokens.FirstOrDefault(t => t.StartsWith("["));
            if (first == null) throw new ArgumentException("The expression " + expression + " names no raster.");
            m_grid = Bound(first);
        }

        internal static Raster Evaluate(string expression, Dictionary<string, Raster> bound)
        {
            var parser = new MapAlgebra(expression, bound);
            Func<int, double> f = parser.Or();
            if (parser.m_pos != parser.m_tokens.Count) throw new ArgumentException("Syntax error at \"" + parser.m_tokens[parser.m_pos] + "\" in " + expression + ".");
            Raster result = parser.m_grid.Like();
            for (int i = 0; i < result.Values.Length; i++) result.Values[i] = f(i);
            return result;
        }

        private Raster Bound(string token)
        {
            Raster r;
            string name = token.Substring(1, token.Length - 2).Trim();
            if (!m_bound.TryGetValue(name, out r)) throw new ArgumentException("No raster is bound to the name " + name + ".");
            return r;
        }

        private string Peek { get { return m_pos < m_tokens.Count ? m_tokens[m_pos].ToLowerInvariant() : null; } }

        private void Expect(string token)
        {
            if (Peek != token) throw new ArgumentException("Map Algebra expected \"" + token + "\" but found \"" + (Peek ?? "the end") + "\".");
            m_pos++;
        }

        private static Func<int, double> Logical(Func<int, double> a, Func<int, double> b, Func<double, double, bool> op)
        {
            return i => { double x = a(i), y = b(i); return double.IsNaN(x) || double.IsNaN(y) ? double.NaN : op(x, y) ? 1 : 0; };
        }

        private Func<int, double> Or()
        {
            var a = And();
            while (Peek == "or" || Peek == "|") { m_pos++; a = Logical(a, And(), (x, y) => x != 0 || y != 0); }
            return a;
        }

        private Func<int, double> And()
        {
            var a = Compare();
            while (Peek == "and" || Peek == "&") { m_pos++; a = Logical(a, Compare(), (x, y) => x != 0 && y != 0); }
            return a;
        }

        private Func<int, double> Compare()
        {
            var a = Sum();
            for (string op = Peek; op != null && "< > <= >= == = <> !=".Split(' ').Contains(op); op = Peek)
            {
                m_pos++;
                Func<double, double, bool> test;
                switch (op)
                {
                    case "<": test = (x, y) => x < y; break;
                    case ">": test = (x, y) => x > y; break;
                    case "<=": test = (x, y) => x <= y; break;
                    case ">=": test = (x, y) => x >= y; break;
                    case "<>": case "!=": test = (x, y) => x != y; break;
                    default: test = (x, y) => x == y; break;
                }
                a = Logical(a, Sum(), test);
            }
            return a;
        }

        private Func<int, double> Sum()
        {
            var a = Product();
            for (string op = Peek; op == "+" || op == "-"; op = Peek)
            {
                m_pos++;
                Func<int, double> x = a, y = Product();
                a = op == "+" ? (Func<int, double>)(i => x(i) + y(i)) : i => x(i) - y(i);
            }
            return a;
        }

        private Func<int, double> Product()
        {
            var a = Unary();
            for (string op = Peek; op == "*" || op == "/"; op = Peek)
            {
                m_pos++;
                Func<int, double> x = a, y = Unary();
                a = op == "*" ? (Func<int, double>)(i => x(i) * y(i)) : i => { double d = y(i); return d == 0 ? double.NaN : x(i) / d; };
            }
            return a;
        }

        private Func<int, double> Unary()
        {
            if (Peek == "-") { m_pos++; var a = Unary(); return i => -a(i); }
            if (Peek == "+") { m_pos++; return Unary(); }
            return Primary();
        }

        private Func<int, double> Primary()
        {
            string token = Peek;
            if (token == null) throw new ArgumentException("The Map Algebra expression ends too soon.");
            m_pos++;
            if (token == "(") { var a = Or(); Expect(")"); return a; }
            if (token.StartsWith("["))
            {
                double[] values = m_grid.Sample(Bound(token));
                return i => values[i];
            }
            double number;
            if ((char.IsDigit(token[0]) || token[0] == '.') && double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return i => number;
            if (token != "int" && token != "con") throw new ArgumentException("Map Algebra does not know \"" + m_tokens[m_pos - 1] + "\".");
            Expect("(");
            var args = new List<Func<int, double>> { Or() };
            while (Peek == ",") { m_pos++; args.Add(Or()); }
            Expect(")");
            if (token == "int")
            {
                if (args.Count != 1) throw new ArgumentException("Int takes one argument.");
                return i => Math.Truncate(args[0](i));
            }
            if (args.Count < 2) throw new ArgumentException("con takes a condition and a value at least.");
            return i =>
            {
                for (int k = 0; k + 1 < args.Count; k += 2)
                {
                    double test = args[k](i);
                    if (double.IsNaN(test)) return double.NaN;
                    if (test != 0) return args[k + 1](i);
                }
                return args.Count % 2 == 1 ? args[args.Count - 1](i) : double.NaN;
            };
        }
    }
}

namespace ESRI.ArcGIS.SpatialAnalyst
{
    using ESRI.ArcGIS.GeoAnalyst;

    public interface IMapAlgebraOp
    {
        void BindRaster(IGeoDataset raster, string name);
        void UnbindRaster(string name);
        IGeoDataset Execute(string expression);
    }

    public interface IHydrologyOp
    {
        IGeoDataset Fill(IGeoDataset surfaceRaster, ref object zLimit);
        IGeoDataset FlowDirection(IGeoDataset surfaceRaster, bool createDrop, bool forceFlowAtEdge);
        IGeoDataset FlowAccumulation(IGeoDataset directionRaster, ref object weightRaster);
    }

    /// <summary>Map Algebra on bound rasters; outputs lie on the first named raster's cells.</summary>
    public class RasterMapAlgebraOp : IMapAlgebraOp, IRasterAnalysisEnvironment
    {
        private readonly Dictionary<string, Raster> m_bound = new Dictionary<string, Raster>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// OutWorkspace is only stored: Execute returns an in-memory grid and writes nothing to it,
        /// whereas ArcObjects Spatial Analyst writes each output as a temporary raster dataset in
        /// the output workspace.
        /// </summary>
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        public IGeoDataset Mask { get; set; }
        /// <summary>Outputs lie on their input's cells: the tool sets the extent and cell size of the DEM its inputs share.</summary>
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { }
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { }
        public void BindRaster(IGeoDataset raster, string name) { m_bound[name.Trim()] = Raster.Of(raster); }
        public void UnbindRaster(string name) { m_bound.Remove(name.Trim()); }

        public IGeoDataset Execute(string expression)
        {
            return Grids.Finish(MapAlgebra.Evaluate(expression, m_bound), Mask, OutSpatialReference);
        }
    }

    public class RasterHydrologyOp : IHydrologyOp, IRasterAnalysisEnvironment
    {
        /// <summary>
        /// As with map algebra, OutWorkspace is only stored here; Fill, FlowDirection and
        /// FlowAccumulation return in-memory grids instead of temporary raster datasets in this
        /// workspace.
        /// </summary>
        public IWorkspace OutWorkspace { get; set; }
        public ISpatialReference OutSpatialReference { get; set; }
        public IGeoDataset Mask { get; set; }
        /// <summary>Outputs lie on their input's cells: the tool sets the extent and cell size of the DEM its inputs share.</summary>
        public void SetExtent(esriRasterEnvSettingEnum envType, ref object extentProvider, ref object snapRasterData) { }
        public void SetCellSize(esriRasterEnvSettingEnum envType, ref object cellSizeProvider) { }

        public IGeoDataset Fill(IGeoDataset surfaceRaster, ref object zLimit)
        {
            return Grids.Finish(Grids.Fill(Raster.Of(surfaceRaster), zLimit), Mask, OutSpatialReference);
        }

        /// <summary>D8 flow direction; the optional drop raster (createDrop) is not made.</summary>
        public IGeoDataset FlowDirection(IGeoDataset surfaceRaster, bool createDrop, bool forceFlowAtEdge)
        {
            return Grids.Finish(Grids.FlowDirection(Raster.Of(surfaceRaster), forceFlowAtEdge), Mask, OutSpatialReference);
        }

        public IGeoDataset FlowAccumulation(IGeoDataset directionRaster, ref object weightRaster)
        {
            return Grids.Finish(Grids.FlowAccumulation(Raster.Of(directionRaster), weightRaster), Mask, OutSpatialReference);
        }
    }
}
