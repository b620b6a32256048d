// Stand-in for ModTool's ModInfo: a mod's <name>.info JSON file.
using System;

namespace ModTool.Shared
{
    [Serializable]
    public class ModInfo
    {
        public string name;
        public string author;
        public string description;
        public string version;
        public bool isEnabled;
    }
}
