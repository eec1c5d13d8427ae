namespace BMPSitingTool.Utilities
{
    /// <summary>
    /// Run counters that every intermediate and result name carries: appCount counts the siting runs
    /// of this session, createdSoilCount and slopeFilterCount the practices within a run.
    /// </summary>
    class SitingToolGlobal
    {
        public static int appCount = 0;
        public static int createdSoilCount = 0;
        public static int slopeFilterCount = 0;
    }
}
