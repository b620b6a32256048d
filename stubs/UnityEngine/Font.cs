// Stand-in for UnityEngine.Font: a font named after its OS font file; rasterises nothing.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Font : Object
    {
        private static readonly string[] FontExtensions = { ".ttf", ".otf", ".ttc" };

        public Font(string name)
        {
            this.name = Path.GetFileNameWithoutExtension(name);
        }

        public static string[] GetPathsToOSFonts()
        {
            var folders = new[] { Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "/usr/share/fonts", "/usr/local/share/fonts" };
            return folders
                .Where(folder => folder != "" && Directory.Exists(folder))
                .SelectMany(folder => Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                .Where(path => FontExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()))
                .ToArray();
        }
    }
}
