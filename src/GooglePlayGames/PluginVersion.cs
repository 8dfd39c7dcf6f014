namespace GooglePlayGames
{
    public class PluginVersion
    {
        // NOTE: This needs to be updated when you upgrade the plugin.
        public const string VersionKeyCPP = "00911";

        /// <summary>
        /// Uses the same five-digit, zero-padded format as VersionKeyCPP and VersionKey.
        /// </summary>
        public const string VersionKeyU5 = "00915";

        // For your convenience: 'R20' -> '00920'
        public const string VersionKey = "00920";

        public const int VersionInt = 2336;

        public const int MinGmsCoreVersionCode = 0;


        // For your convenience:  'R20' -> '0.9.20'
        public const string VersionString = "0.9.20";
    }
}
