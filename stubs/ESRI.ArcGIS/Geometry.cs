// Stand-in for ESRI.ArcGIS.Geometry: points, envelopes, polygons and spatial references, held as
// NetTopologySuite geometries underneath.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geometry
{
    public enum esriGeometryType
    {
        esriGeometryNull = 0,
        esriGeometryPoint = 1,
        esriGeometryPolyline = 3,
        esriGeometryPolygon = 4,
        esriGeometryAny = 7
    }

    public enum esriUnits
    {
        esriUnknownUnits = 0,
        esriInches = 1,
        esriFeet = 3,
        esriYards = 4,
        esriMiles = 5,
        esriMillimeters = 7,
        esriCentimeters = 8,
        esriMeters = 9,
        esriKilometers = 10,
        esriDecimalDegrees = 12
    }

    /// <summary>
    /// IGeometry has no members in this stub, while in ArcObjects it exposes members such as
    /// GeometryType, Envelope, SpatialReference and IsEmpty.
    /// </summary>
    public interface IGeometry { }

    public interface IPoint : IGeometry
    {
        double X { get; set; }
        double Y { get; set; }
    }

    /// <summary>A plain x/y pair, as raster cell sizes are given.</summary>
    public interface IPnt
    {
        double X { get; }
        double Y { get; }
    }

    public interface IEnvelope : IGeometry
    {
        double XMin { get; set; }
        double YMin { get; set; }
        double XMax { get; set; }
        double YMax { get; set; }
    }

    public interface IPointCollection
    {
        void AddPoint(IPoint inPoint, object before, object after);
    }

    public interface IPolygon : IGeometry
    {
        void Close();
    }

    public interface ISpatialReference
    {
        string Name { get; }
    }

    internal static class Geo
    {
        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

        internal static Envelope EnvelopeOf(Nts.Envelope e)
        {
            return e == null || e.IsNull ? new Envelope() : new Envelope { XMin = e.MinX, YMin = e.MinY, XMax = e.MaxX, YMax = e.MaxY };
        }

        /// <summary>The NetTopologySuite geometry behind one of this library's geometries.</summary>
        internal static Nts.Geometry ToNts(IGeometry g)
        {
            var shape = g as Shape;
            if (shape != null) return shape.Geometry;
            var polygon = g as Polygon;
            if (polygon != null) return polygon.ToNts();
            var envelope = g as Envelope;
            if (envelope != null) return Factory.ToGeometry(new Nts.Envelope(envelope.XMin, envelope.XMax, envelope.YMin, envelope.YMax));
            var point = g as Point;
            if (point != null) return Factory.CreatePoint(new Nts.Coordinate(point.X, point.Y));
            return null;
        }
    }

    /// <summary>A stored feature's shape.</summary>
    internal class Shape : IGeometry
    {
        internal Shape(Nts.Geometry geometry) { Geometry = geometry; }
        internal Nts.Geometry Geometry { get; private set; }
    }

    public class Point : IPoint, IPnt
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class Envelope : IEnvelope
    {
        public double XMin { get; set; }
        public double YMin { get; set; }
        public double XMax { get; set; }
        public double YMax { get; set; }
    }

    /// <summary>A polygon built vertex by vertex; Close ends the ring.</summary>
    public class Polygon : IPolygon, IPointCollection
    {
        private readonly List<Nts.Coordinate> m_points = new List<Nts.Coordinate>();

        /// <summary>
        /// before and after are ignored here, so each point is added at the end of the ring;
        /// ArcObjects instead inserts the point before or after the vertex index that these
        /// arguments name.
        /// </summary>
        public void AddPoint(IPoint inPoint, object before, object after)
        {
            m_points.Add(new Nts.Coordinate(inPoint.X, inPoint.Y));
        }

        public void Close()
        {
            if (m_points.Count > 0 && !m_points[0].Equals2D(m_points[m_points.Count - 1]))
                m_points.Add(m_points[0].Copy());
        }

        internal Nts.Geometry ToNts()
        {
            var ring = new List<Nts.Coordinate>(m_points);
            if (ring.Count > 0 && !ring[0].Equals2D(ring[ring.Count - 1])) ring.Add(ring[0].Copy());
            if (ring.Count < 4) return Geo.Factory.CreatePolygon();
            return Geo.Factory.CreatePolygon(ring.ToArray());
        }
    }

    /// <summary>A coordinate system held as its well-known text (the .prj file's content).</summary>
    public class SpatialReference : ISpatialReference
    {
        internal SpatialReference(string wkt) { Wkt = wkt; }
        internal string Wkt { get; private set; }
        public string Name
        {
            get
            {
                var m = Regex.Match(Wkt ?? "", "^\\s*[A-Z_]+\\[\\s*\"([^\"]*)\"");
                return m.Success ? m.Groups[1].Value : "Unknown";
            }
        }
        internal static SpatialReference FromWkt(string wkt)
        {
            return string.IsNullOrWhiteSpace(wkt) ? null : new SpatialReference(wkt.Trim());
        }
    }
}
