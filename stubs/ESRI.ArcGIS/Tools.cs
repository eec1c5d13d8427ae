// Stand-in for the geoprocessing tools' work (see Geoprocessor.cs).
using System;

namespace ESRI.ArcGIS.Geoprocessor
{
    internal static partial class Tools
    {
        internal static object Run(Geoprocessor gp, IGPProcess process) { throw new NotImplementedException(process.ToolName); }
    }
}
