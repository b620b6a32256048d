// Stand-in for UnityEngine.QualitySettings: nothing is rendered, so the settings are only held.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }

        public static int antiAliasing { get; set; }

        public static int masterTextureLimit { get; set; }

        private static int _qualityLevel;

        public static int GetQualityLevel() => _qualityLevel;

        public static void SetQualityLevel(int index)
        {
            _qualityLevel = index;
        }
    }
}
