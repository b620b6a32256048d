// Stand-in for StandaloneFileBrowser: there is no file dialog here, so the host answers the next dialog in the player's
// place (AnswerNext); a dialog with no answer returns as cancelled.
using System.IO;
using System.Linq;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        private static string[] _next = new string[0];

        /// <summary>Stand-in only: the paths the next dialog returns, made absolute as a dialog gives them; none cancels it.</summary>
        public static void AnswerNext(params string[] paths)
        {
            _next = paths.Select(path => Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar)).ToArray();
        }

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            return Answer(multiselect);
        }

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions,
            bool multiselect)
        {
            return Answer(multiselect);
        }

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            return Answer(multiselect);
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            return Answer(false).FirstOrDefault() ?? "";
        }

        private static string[] Answer(bool multiselect)
        {
            var paths = multiselect ? _next : _next.Take(1).ToArray();
            _next = new string[0];
            return paths;
        }
    }
}
