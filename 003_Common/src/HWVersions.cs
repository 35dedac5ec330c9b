/*
 * Hardware version codes compared with BaseRadio.VersionHW. Each value is a whole code, so 141
 * sorts above 25, not between 14 and 15.
 */
namespace Common
{
    // Radio hardware versions (BaseRadio.VersionHW), as named in BaseRadio.VersionHWString.
    public static class HWVersions
    {
        public const uint v13 = 13;
        public const uint v14 = 14;
        public const uint v141 = 141;
        public const uint v15 = 15;
        public const uint v21 = 21;
        public const uint v211 = 211;
        public const uint v22 = 22;
        public const uint v25 = 25;
    }
}
