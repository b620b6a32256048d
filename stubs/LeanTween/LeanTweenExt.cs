// Stand-in for LeanTween's LeanTweenExt: the extension forms of the tweens the game calls.
using UnityEngine;

public static class LeanTweenExt
{
    public static LTDescr LeanScale(this RectTransform rectTransform, Vector3 to, float time)
    {
        return LeanTween.scale(rectTransform, to, time);
    }

    public static LTDescr LeanMoveLocal(this RectTransform rectTransform, Vector3 to, float time)
    {
        return LeanTween.moveLocal(rectTransform.gameObject, to, time);
    }
}
