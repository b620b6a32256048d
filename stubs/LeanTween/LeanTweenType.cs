// Stand-in for LeanTween's LeanTweenType (easing curves): the eases the game names.
public enum LeanTweenType
{
    easeInOutQuad,
    easeInOutSine
}
