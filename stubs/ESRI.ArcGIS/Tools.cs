// Stand-in for the geoprocessing tools' work (see Geoprocessor.cs): each tool the BMP Siting Tool
// runs does its real work on the data through NetTopologySuite. Inputs are paths (either
// separator), in_memory\name, names of map layers or of layers the tools made, or bare names in
// the "workspace" environment; ';' lists may quote items and give ranks. Feature class outputs are
// added to the focus map, as ArcMap does, replacing layers of the same name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.AnalysisTools;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataManagementTools;
using ESRI.ArcGIS.DataSourcesRaster;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.GeoDatabaseUI;
using NetTopologySuite.Operation.Overlay;
using NetTopologySuite.Operation.OverlayNG;
using NetTopologySuite.Operation.Polygonize;
using Nts = NetTopologySuite.Geometries;

namespace ESRI.ArcGIS.Geoprocessor
{
    internal static partial class Tools
    {
        /// <summary>Layers the tools made, for when no map document is open.</summary>
        private static readonly Dictionary<string, FeatureLayer> s_layers = new Dictionary<string, FeatureLayer>(StringComparer.OrdinalIgnoreCase);

        internal static object Run(Geoprocessor gp, IGPProcess process)
        {
            Store.Flush();
            // Only twelve tools run in this stub, and any other tool throws NotSupportedException,
            // whereas ArcGIS's geoprocessor runs any tool in its toolboxes.
            if (process is AnalysisTools.Buffer) Buffer(gp, (AnalysisTools.Buffer)process);
            else if (process is Dissolve) Dissolve(gp, (Dissolve)process);
            else if (process is Union) Union(gp, (Union)process);
            else if (process is Intersect) Intersect(gp, (Intersect)process);
            else if (process is Copy) Copy(gp, (Copy)process);
            else if (process is MakeFeatureLayer) MakeFeatureLayer(gp, (MakeFeatureLayer)process);
            else if (process is SelectLayerByAttribute) SelectLayerByAttribute((SelectLayerByAttribute)process);
            else if (process is DeleteFeatures) DeleteFeatures(gp, (DeleteFeatures)process);
            else if (process is CreateFeatureclass) CreateFeatureclass(gp, (CreateFeatureclass)process);
            else if (process is MultipartToSinglepart) MultipartToSinglepart(gp, (MultipartToSinglepart)process);
            else if (process is Rename) Rename(gp, (Rename)process);
            else if (process is CopyRaster) CopyRaster(gp, (CopyRaster)process);
            else throw new NotSupportedException("Tool " + process.ToolName + " is not available.");
            return null;
        }

        #region the tools

        private static void Buffer(Geoprocessor gp, AnalysisTools.Buffer tool)
        {
            FeatureClass input = Input(gp, tool.in_features);
            // Only the leading number is read. A distance such as "50 Feet" loses its unit and is
            // applied in the data's own units, and a field name in place of a distance throws.
            // ArcGIS's Buffer converts linear units and also accepts a distance field.
            double distance = Number(tool.buffer_distance_or_field);
            var attributes = Attributes(input);
            FeatureClass output = Output(gp, tool.out_feature_class, esriGeometryType.esriGeometryPolygon, input.Prj, attributes.Select(i => input.FieldList[i]).Concat(new[] { new Field("BUFF_DIST", esriFieldType.esriFieldTypeDouble, 19) }));
            // The tool's line side, end type and dissolve settings are not read. Each feature is
            // buffered on its own, full and round, which matches ArcGIS only when those settings
            // are left at their defaults.
            foreach (Row r in input.RowList.Where(r => r.Geometry != null))
                Add(output, r.Geometry.Buffer(distance), attributes.Select(i => r.Values[i]).Concat(new object[] { distance }).ToArray());
            Finish(output);
        }

        private static void Dissolve(Geoprocessor gp, Dissolve tool)
        {
            FeatureClass input = Input(gp, tool.in_features);
            string[] names = (Convert.ToString(tool.dissolve_field) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(n => n.Trim()).ToArray();
            int[] keys = names.Select(n => Field(input, n)).ToArray();
            var fields = keys.Select(i => input.FieldList[i]).ToList();
            if (fields.Count == 0) fields.Add(new Field("Id", esriFieldType.esriFieldTypeInteger, 9));
            // Statistics fields are not read, so the output gets no statistics columns, whereas
            // ArcGIS adds one column for each statistic requested.
            FeatureClass output = Output(gp, tool.out_feature_class, input.ShapeTypeValue, input.Prj, fields);
            bool single = string.Equals(Convert.ToString(tool.multi_part), "SINGLE_PART", StringComparison.OrdinalIgnoreCase);
            foreach (var group in input.RowList.Where(r => r.Geometry != null).GroupBy(r => string.Join("\u0001", keys.Select(i => Convert.ToString(r.Values[i], CultureInfo.InvariantCulture)))))
            {
                object[] values = keys.Length == 0 ? new object[] { 0 } : keys.Select(i => group.First().Values[i]).ToArray();
                Nts.Geometry shape = UnionAll(group.Select(r => r.Geometry));
                if (single) foreach (Nts.Geometry part in Parts(shape)) Add(output, part, values);
                else Add(output, shape, values);
            }
            Finish(output);
        }

        /// <summary>
        /// Overlays the inputs: the plane is cut along every input's edges, and each piece covered
        /// by at least one input becomes a feature (pieces with the same inputs merged), with
        /// FID_&lt;input&gt; set to the input feature's FID or -1 and, with ALL, the inputs' fields.
        /// </summary>
        private static void Union(Geoprocessor gp, Union tool)
        {
            List<FeatureClass> inputs = InputList(tool.in_features).Select(s => Input(gp, s)).ToList();
            bool all = !string.Equals(Convert.ToString(tool.join_attributes), "ONLY_FID", StringComparison.OrdinalIgnoreCase);
            bool gaps = !string.Equals(Convert.ToString(tool.gaps), "NO_GAPS", StringComparison.OrdinalIgnoreCase);
            var layout = new OverlayFields(inputs, all);
            FeatureClass output = Output(gp, tool.out_feature_class, esriGeometryType.esriGeometryPolygon, inputs[0].Prj, layout.Fields);

            var edges = inputs.SelectMany(t => t.RowList).Where(r => r.Geometry != null).Select(r => r.Geometry.Boundary).ToList();
            var polygonizer = new Polygonizer();
            polygonizer.Add(OverlayNGRobust.Union(Geo.Factory.BuildGeometry(edges)));
            var pieces = new Dictionary<string, List<Nts.Geometry>>();
            var owners = new Dictionary<string, Row[]>();
            foreach (Nts.Geometry face in polygonizer.GetPolygons())
            {
                Nts.Point inside = face.InteriorPoint;
                Row[] rows = inputs.Select(t => t.RowList.FirstOrDefault(r => r.Geometry != null && r.Geometry.EnvelopeInternal.Intersects(inside.Coordinate) && r.Geometry.Covers(inside))).ToArray();
                if (gaps && rows.All(r => r == null)) continue;
                string key = string.Join(",", rows.Select(r => r == null ? -1 : r.OID));
                if (!pieces.ContainsKey(key)) { pieces[key] = new List<Nts.Geometry>(); owners[key] = rows; }
                pieces[key].Add(face);
            }
            foreach (var piece in pieces) Add(output, UnionAll(piece.Value), layout.Values(owners[piece.Key]));
            Finish(output);
        }

        /// <summary>The pieces where every input overlaps, with FID_&lt;input&gt; and (with ALL) the inputs' fields.</summary>
        private static void Intersect(Geoprocessor gp, Intersect tool)
        {
            List<FeatureClass> inputs = InputList(tool.in_features).Select(s => Input(gp, s)).ToList();
            bool all = !string.Equals(Convert.ToString(tool.join_attributes), "ONLY_FID", StringComparison.OrdinalIgnoreCase);
            var layout = new OverlayFields(inputs, all);
            // The output type is not read, so the output is always polygons. ArcGIS's default
            // gives the lowest dimension among the inputs, so line or point inputs there give
            // lines or points; here Add drops them.
            FeatureClass output = Output(gp, tool.out_feature_class, esriGeometryType.esriGeometryPolygon, inputs[0].Prj, layout.Fields);
            var combos = new List<KeyValuePair<Nts.Geometry, Row[]>> { new KeyValuePair<Nts.Geometry, Row[]>(null, new Row[0]) };
            foreach (FeatureClass input in inputs)
            {
                var next = new List<KeyValuePair<Nts.Geometry, Row[]>>();
                foreach (var combo in combos)
                    foreach (Row r in input.RowList.Where(r => r.Geometry != null))
                    {
                        Nts.Geometry shape = r.Geometry;
                        if (combo.Key != null)
                        {
                            if (!combo.Key.EnvelopeInternal.Intersects(shape.EnvelopeInternal)) continue;
                            shape = Polygonal(OverlayNGRobust.Overlay(combo.Key, shape, SpatialFunction.Intersection));
                            if (shape.IsEmpty) continue;
                        }
                        next.Add(new KeyValuePair<Nts.Geometry, Row[]>(shape, combo.Value.Concat(new[] { r }).ToArray()));
                    }
                combos = next;
            }
            foreach (var combo in combos) Add(output, combo.Key, layout.Values(combo.Value));
            Finish(output);
        }

        private static void Copy(Geoprocessor gp, Copy tool)
        {
            Table input = Store.Load(Folder(gp, tool.in_data), Name(tool.in_data));
            Table copy = input.CopyTo(Folder(gp, tool.out_data), Name(tool.out_data));
            Replace(gp, copy);
            copy.SaveNew();
        }

        private static void MakeFeatureLayer(Geoprocessor gp, MakeFeatureLayer tool)
        {
            var layer = new FeatureLayer { FeatureClass = Input(gp, tool.in_features), Name = Convert.ToString(tool.out_layer), Visible = true, DefinitionExpression = Convert.ToString(tool.where_clause) };
            if (Layer(layer.Name) != null && !gp.OverwriteOutput) throw new InvalidOperationException("ERROR 000725: Output " + layer.Name + " already exists.");
            s_layers[layer.Name] = layer;
            AddToMap(layer, true);
        }

        private static void SelectLayerByAttribute(SelectLayerByAttribute tool)
        {
            FeatureLayer layer = Layer(Convert.ToString(tool.in_layer_or_view));
            // The selection type is not read, so every call starts a new selection. ArcGIS can
            // also add to, remove from, subset, switch or clear the current selection.
            layer.SelectFeatures(new QueryFilter { WhereClause = Convert.ToString(tool.where_clause) }, esriSelectionResultEnum.esriSelectionResultNew, false);
        }

        /// <summary>Deletes a layer's selected features (all its features when none is selected).</summary>
        private static void DeleteFeatures(Geoprocessor gp, DeleteFeatures tool)
        {
            string name = Convert.ToString(tool.in_features);
            FeatureLayer layer = Layer(name);
            FeatureClass data = layer != null ? (FeatureClass)layer.FeatureClass : Input(gp, name);
            var selected = layer == null ? new HashSet<int>() : ((SelectionSet)layer.SelectionSet).Oids;
            var inLayer = layer == null ? new HashSet<Row>(data.RowList) : layer.Features();
            data.RowList.RemoveAll(r => inLayer.Contains(r) && (selected.Count == 0 || selected.Contains(r.OID)));
            data.Save();
            if (layer != null) layer.ClearSelection();
        }

        private static void CreateFeatureclass(Geoprocessor gp, CreateFeatureclass tool)
        {
            string type = Convert.ToString(tool.geometry_type).ToUpperInvariant();
            // Any geometry type other than POINT or POLYLINE, MULTIPOINT for example, gives a
            // polygon class. The template, M and Z settings are not read either, whereas ArcGIS
            // creates the type and settings requested.
            var shapeType = type == "POINT" ? esriGeometryType.esriGeometryPoint : type == "POLYLINE" ? esriGeometryType.esriGeometryPolyline : esriGeometryType.esriGeometryPolygon;
            var spatialReference = tool.spatial_reference as SpatialReference;
            FeatureClass output = Output(gp, Convert.ToString(tool.out_path) + "/" + Convert.ToString(tool.out_name), shapeType,
                spatialReference == null ? null : spatialReference.Wkt, new[] { new Field("Id", esriFieldType.esriFieldTypeInteger, 9) });
            Finish(output);
        }

        private static void MultipartToSinglepart(Geoprocessor gp, MultipartToSinglepart tool)
        {
            FeatureClass input = Input(gp, tool.in_features);
            var attributes = Attributes(input);
            FeatureClass output = Output(gp, tool.out_feature_class, input.ShapeTypeValue, input.Prj, attributes.Select(i => input.FieldList[i]).Concat(new[] { new Field("ORIG_FID", esriFieldType.esriFieldTypeInteger, 9) }));
            foreach (Row r in input.RowList.Where(r => r.Geometry != null))
                foreach (Nts.Geometry part in Parts(r.Geometry))
                    Add(output, part, attributes.Select(i => r.Values[i]).Concat(new object[] { r.OID }).ToArray());
            Finish(output);
        }

        private static void Rename(Geoprocessor gp, Rename tool)
        {
            Table input = Store.Load(Folder(gp, tool.in_data), Name(tool.in_data));
            string folder = Folder(gp, tool.out_data), name = Name(tool.out_data);
            if (Store.ShapefileExists(folder, name) || Store.TableExists(folder, name))
            {
                if (!gp.OverwriteOutput) throw new InvalidOperationException("ERROR 000725: Output " + name + " already exists.");
                Store.DeleteFiles(folder, name);
            }
            input.Rename(name);
        }

        private static void CopyRaster(Geoprocessor gp, CopyRaster tool)
        {
            string folder, name;
            Store.Split(Convert.ToString(tool.out_rasterdataset), out folder, out name);
            if (Store.Find(folder, name) != null && !gp.OverwriteOutput)
                throw new InvalidOperationException("ERROR 000725: Output " + name + " already exists.");
            // Pixel type, NoData value, output format and the tool's other options are not read;
            // CopyRasterDataset always writes the copy as a GRID.
            CopyRasterDataset(Convert.ToString(tool.in_raster), Convert.ToString(tool.out_rasterdataset));
            var layer = new RasterLayer();
            layer.CreateFromDataset(((IRasterWorkspace)new RasterWorkspaceFactory().OpenFromFile(folder, 0)).OpenRasterDataset(name));
            layer.Name = name;
            layer.Visible = true;
            AddToMap(layer);
        }

        #endregion

        #region inputs and outputs

        /// <summary>The items of a ';' list; an item may be quoted and followed by a rank.</summary>
        private static IEnumerable<string> InputList(object list)
        {
            foreach (string item in Convert.ToString(list).Split(';'))
            {
                // Any rank after an item is dropped. ArcGIS uses ranks together with the cluster
                // tolerance, and the overlay tools here do not read that tolerance.
                Match quoted = Regex.Match(item, "^\\s*['\"]([^'\"]*)['\"]");
                string value = quoted.Success ? quoted.Groups[1].Value : item.Trim();
                if (value.Length > 0) yield return value;
            }
        }

        private static FeatureLayer Layer(string name)
        {
            MxDocument document = MxDocument.Current;
            if (document != null)
            {
                IMap map = document.FocusMap;
                for (int i = 0; i < map.LayerCount; i++)
                {
                    var layer = map.get_Layer(i) as FeatureLayer;
                    if (layer != null && layer.Valid && string.Equals(layer.Name, name, StringComparison.OrdinalIgnoreCase)) return layer;
                }
            }
            FeatureLayer made;
            return s_layers.TryGetValue(name, out made) && made.Valid ? made : null;
        }

        /// <summary>A feature class given as a path, in_memory name, layer name or workspace name.</summary>
        private static FeatureClass Input(Geoprocessor gp, object input)
        {
            string text = Convert.ToString(input).Trim().Trim('\'', '"');
            FeatureLayer layer = Layer(text);
            var data = layer != null ? (Table)layer.FeatureClass : Store.Load(Folder(gp, text), Name(text));
            var fc = data as FeatureClass;
            if (fc == null) throw new ArgumentException(text + " is not a feature class.");
            return fc;
        }

        private static string Folder(Geoprocessor gp, object path)
        {
            string folder, name;
            Store.Split(Convert.ToString(path), out folder, out name);
            if (folder.Length > 0) return folder;
            object workspace = null;
            if (gp == null || !gp.Environment.TryGetValue("workspace", out workspace) || workspace == null)
                throw new ArgumentException("Dataset " + path + " has no folder and no workspace is set.");
            return Convert.ToString(workspace);
        }

        private static string Name(object path)
        {
            string folder, name;
            Store.Split(Convert.ToString(path), out folder, out name);
            return name;
        }

        /// <summary>A new empty output class; an existing one goes only when outputs may be overwritten.</summary>
        private static FeatureClass Output(Geoprocessor gp, object path, esriGeometryType shapeType, string prj, IEnumerable<Field> attributes)
        {
            var output = new FeatureClass(Folder(gp, path), Name(path), shapeType) { Prj = prj };
            output.FieldList.AddRange(attributes.Select(f => f.Copy(f.Name)));
            Replace(gp, output);
            return output;
        }

        private static void Replace(Geoprocessor gp, Table output)
        {
            if (!Store.ShapefileExists(output.Folder, output.DatasetName) && !Store.TableExists(output.Folder, output.DatasetName)) return;
            if (!gp.OverwriteOutput) throw new InvalidOperationException("ERROR 000725: Output " + output.DatasetName + " already exists.");
            if (output.IsMemory) Store.Memory.Remove(output.DatasetName);
            else Store.DeleteFiles(output.Folder, output.DatasetName);
        }

        private static void Finish(FeatureClass output)
        {
            output.SaveNew();
            AddToMap(new FeatureLayer { FeatureClass = output, Name = output.DatasetName, Visible = true });
        }

        /// <summary>Adds an output to the map in place of the layers on the data it replaced (or of its name).</summary>
        private static void AddToMap(ILayer layer, bool replaceName = false)
        {
            MxDocument document = MxDocument.Current;
            if (document == null) return;
            IMap map = document.FocusMap;
            for (int i = map.LayerCount - 1; i >= 0; i--)
            {
                ILayer old = map.get_Layer(i);
                if (string.Equals(old.Name, layer.Name, StringComparison.OrdinalIgnoreCase) && (replaceName || !old.Valid)) map.DeleteLayer(old);
            }
            map.AddLayer(layer);
            document.UpdateContents();
        }

        private static void Add(FeatureClass output, Nts.Geometry shape, object[] attributes)
        {
            if (output.ShapeTypeValue == esriGeometryType.esriGeometryPolygon) shape = Polygonal(shape);
            if (shape == null || shape.IsEmpty) return;
            Row row = output.AddFeature(shape);
            Array.Copy(attributes, 0, row.Values, 2, attributes.Length);
        }

        /// <summary>The indexes of a class's attribute fields (all but FID and Shape).</summary>
        private static List<int> Attributes(Table t)
        {
            return Enumerable.Range(0, t.FieldList.Count).Where(i => t.FieldList[i].Type != esriFieldType.esriFieldTypeOID && t.FieldList[i].Type != esriFieldType.esriFieldTypeGeometry).ToList();
        }

        private static int Field(Table t, string name)
        {
            int i = t.FindField(name);
            if (i < 0) throw new ArgumentException("Field " + name + " does not exist in " + t.DatasetName + ".");
            return i;
        }

        /// <summary>The fields of an overlay's output: per input FID_&lt;input&gt; and, with ALL, its fields.</summary>
        private class OverlayFields
        {
            internal readonly List<Field> Fields = new List<Field>();
            private readonly List<List<int>> m_attributes = new List<List<int>>();

            internal OverlayFields(List<FeatureClass> inputs, bool all)
            {
                var taken = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (FeatureClass input in inputs)
                {
                    Fields.Add(new Field(Names.Unique("FID_" + input.DatasetName, taken), esriFieldType.esriFieldTypeInteger, 9));
                    var attributes = all ? Attributes(input) : new List<int>();
                    foreach (int i in attributes) Fields.Add(input.FieldList[i].Copy(Names.Unique(input.FieldList[i].Name, taken)));
                    m_attributes.Add(attributes);
                }
            }

            internal object[] Values(Row[] rows)
            {
                var values = new List<object>();
                for (int n = 0; n < rows.Length; n++)
                {
                    values.Add(rows[n] == null ? -1 : rows[n].OID);
                    foreach (int i in m_attributes[n]) values.Add(rows[n] == null ? null : rows[n].Values[i]);
                }
                return values.ToArray();
            }
        }

        #endregion

        #region geometry

        private static double Number(object value)
        {
            Match m = Regex.Match(Convert.ToString(value, CultureInfo.InvariantCulture), "^\\s*(-?[0-9.]+(E[-+]?[0-9]+)?)", RegexOptions.IgnoreCase);
            if (!m.Success) throw new ArgumentException("Distance " + value + " is not a number.");
            return double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
        }

        private static Nts.Geometry UnionAll(IEnumerable<Nts.Geometry> shapes)
        {
            var list = shapes.Where(g => g != null && !g.IsEmpty).ToList();
            if (list.Count == 0) return Geo.Factory.CreatePolygon();
            return OverlayNGRobust.Union(Geo.Factory.BuildGeometry(list));
        }

        /// <summary>The polygons of a geometry as one (multi)polygon; lines and points are dropped.</summary>
        private static Nts.Geometry Polygonal(Nts.Geometry g)
        {
            if (g == null || g is Nts.IPolygonal) return g;
            var polygons = Parts(g).OfType<Nts.Polygon>().Where(p => !p.IsEmpty).ToArray();
            return polygons.Length == 1 ? (Nts.Geometry)polygons[0] : Geo.Factory.CreateMultiPolygon(polygons);
        }

        private static IEnumerable<Nts.Geometry> Parts(Nts.Geometry g)
        {
            for (int i = 0; i < g.NumGeometries; i++)
            {
                Nts.Geometry part = g.GetGeometryN(i);
                if (part is Nts.GeometryCollection) foreach (Nts.Geometry p in Parts(part)) yield return p;
                else yield return part;
            }
        }

        #endregion
    }
}
