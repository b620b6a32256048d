// Stand-in for StandaloneFileBrowser: there is no file dialog here, so each panel answers as a cancelled dialog.
namespace SFB
{
    public static class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            return new string[0];
        }

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions,
            bool multiselect)
        {
            return new string[0];
        }

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect)
        {
            return new string[0];
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            return "";
        }
    }
}
