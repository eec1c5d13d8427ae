// Stand-in for the ArcGIS geoprocessor (ESRI.ArcGIS.Geoprocessor) and the tool classes of
// AnalysisTools and DataManagementTools that the tool runs. Execute does each tool's work for
// real (see Tools.cs) and, like ArcMap, adds the outputs to the focus map.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geoprocessor
{
    public interface IGPProcess
    {
        string ToolName { get; }
    }

    public class Geoprocessor
    {
        internal readonly Dictionary<string, object> Environment = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public bool OverwriteOutput { get; set; }
        public void SetEnvironmentValue(string environmentName, object value) { Environment[environmentName] = value; }
        /// <summary>
        /// trackCancel is ignored in this stub, so a run can be neither cancelled nor followed
        /// through it; the ArcObjects geoprocessor uses it for cancelling and for progress.
        /// </summary>
        public object Execute(IGPProcess process, ITrackCancel trackCancel)
        {
            return Tools.Run(this, process);
        }
    }
}

namespace ESRI.ArcGIS.AnalysisTools
{
    using ESRI.ArcGIS.Geoprocessor;

    public class Buffer : IGPProcess
    {
        public string ToolName { get { return "Buffer"; } }
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object buffer_distance_or_field { get; set; }
    }

    public class Union : IGPProcess
    {
        public string ToolName { get { return "Union"; } }
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object join_attributes { get; set; }
        public object gaps { get; set; }
    }

    public class Intersect : IGPProcess
    {
        public string ToolName { get { return "Intersect"; } }
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object join_attributes { get; set; }
    }
}

namespace ESRI.ArcGIS.DataManagementTools
{
    using ESRI.ArcGIS.Geoprocessor;

    public class Dissolve : IGPProcess
    {
        public string ToolName { get { return "Dissolve"; } }
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
        public object dissolve_field { get; set; }
        public object multi_part { get; set; }
    }

    public class Copy : IGPProcess
    {
        public string ToolName { get { return "Copy"; } }
        public object in_data { get; set; }
        public object out_data { get; set; }
    }

    public class MakeFeatureLayer : IGPProcess
    {
        public string ToolName { get { return "MakeFeatureLayer"; } }
        public object in_features { get; set; }
        public object out_layer { get; set; }
        public object where_clause { get; set; }
    }

    public class SelectLayerByAttribute : IGPProcess
    {
        public string ToolName { get { return "SelectLayerByAttribute"; } }
        public object in_layer_or_view { get; set; }
        public object out_layer_or_view { get; set; }
        public object where_clause { get; set; }
    }

    public class DeleteFeatures : IGPProcess
    {
        public string ToolName { get { return "DeleteFeatures"; } }
        public object in_features { get; set; }
    }

    public class CreateFeatureclass : IGPProcess
    {
        public string ToolName { get { return "CreateFeatureclass"; } }
        public object out_path { get; set; }
        public object out_name { get; set; }
        public object geometry_type { get; set; }
        public object spatial_reference { get; set; }
    }

    public class MultipartToSinglepart : IGPProcess
    {
        public string ToolName { get { return "MultipartToSinglepart"; } }
        public object in_features { get; set; }
        public object out_feature_class { get; set; }
    }

    public class Rename : IGPProcess
    {
        public string ToolName { get { return "Rename"; } }
        public object in_data { get; set; }
        public object out_data { get; set; }
    }

    public class CopyRaster : IGPProcess
    {
        public string ToolName { get { return "CopyRaster"; } }
        public object in_raster { get; set; }
        public object out_rasterdataset { get; set; }
    }
}
