// Stand-in for ModTool's ModContent: what a mod holds; mods here hold asset files only.
namespace ModTool.Shared
{
    public enum ModContent
    {
        None,
        Assets
    }
}
