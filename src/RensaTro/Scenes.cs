/*
 * Scene names numbered from LanguageSelector at zero; inserting a member shifts every later value.
 */
namespace RensaTro
{
    public enum Scenes
    {
        LanguageSelector,
        MainMenu,
        LoadingScreen,
        GameScene,
        UIScene,
        Plains,
        SnowyPeaks,
        Islands,
        Desert,
        GridTestScene,
        SceneWithThingsToLoad,
        LoadAgain
    }
}
