// Stand-in for UnityEngine.ScreenCapture: nothing is rendered, so a screenshot is a blank 1x1 PNG file.
using System;
using System.IO;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        private const string BlankPng =
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==";

        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(filename, Convert.FromBase64String(BlankPng));
        }
    }
}
