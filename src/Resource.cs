namespace BMPSitingTool
{
    /// <summary>
    /// Names shared by the methods that write a dataset and the ones that look it up again, so
    /// their values must fit together: for example BB_Filter_Buf is BB_Filter + Buf, FLOWRas is FLOW
    /// + "_Ras" (ConvertRastertoFeature names its output after the raster + "_Ras").
    /// </summary>
    public static class Resource
    {
        public const string BMPSitingTitle = "BMP Siting Tool";

        // files beside the map document
        public const string XMLFileExt = ".xml";
        public const string SelectedBMP = "SelectedBMP";
        public const string SettingsFileName = "SitingToolSettings";
        public const string CriteriaFileName = "BMPCriteria";
        public const string LogFileName = "SitingToolLog";
        public const string ShapeFileExt = ".shp";

        // geoprocessing options
        public const string ALL = "ALL";
        public const string onlyFID = "ONLY_FID";
        public const string GAPS = "GAPS";
        public const string multiPART = "MULTI_PART";
        public const string GRID = "GRID";
        public const string InMemory = "in_memory";

        // intermediate and result names
        public const string Buf = "Buf";
        public const string BufMax = "BufMax";
        public const string BufMin = "BufMin";
        public const string DisMax = "BufDisMax";
        public const string DisMin = "BufDisMin";
        public const string Dis = "Dis";
        public const string BB_Filter = "BB_Filter";
        public const string BB_Filter_Buf = BB_Filter + Buf;
        public const string BB_Filter_BufMax = BB_Filter + BufMax;
        public const string BB_Filter_BufMin = BB_Filter + BufMin;
        public const string BB_Filter_DisMax = BB_Filter + DisMax;
        public const string BB_Filter_DisMin = BB_Filter + DisMin;
        public const string LO_Filter = "LO_Filter";
        public const string LayerWholeExtent = "WholeExtent";
        public const string TempLayer = "TempLayer";
        public const string Single = "_Single";
        public const string Union = "Union";
        public const string Composite = "Composite";
        public const string BMP = "BMP";
        public const string BMPforComposite = BMP + "_";

        // rasters in the cache folder
        public const string SLOPE = "SLOPE";
        public const string SLOPERas = SLOPE + "_Ras";
        public const string FLOW = "FLOW";
        public const string FLOWRas = FLOW + "_Ras";
        public const string RasterCon = "RasterCon";
    }
}
