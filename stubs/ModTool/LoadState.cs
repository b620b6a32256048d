// Stand-in for ModTool's LoadState: whether a mod's assets are loaded.
namespace ModTool
{
    public enum LoadState
    {
        Unloaded,
        Loaded
    }
}
