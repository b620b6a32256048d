// Stand-in for LeanTween (tweening asset): each tween sets its end value at once, and a delayed call runs in the next frame;
// nothing is left running to cancel.
using System;
using UnityEngine;

public static class LeanTween
{
    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        canvasGroup.alpha = to;
        return new LTDescr();
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        gameObject.transform.localScale = to;
        return new LTDescr();
    }

    public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) => scale(rectTrans.gameObject, to, time);

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        gameObject.transform.position = to;
        return new LTDescr();
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        var position = gameObject.transform.position;
        position.y = to;
        gameObject.transform.position = position;
        return new LTDescr();
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        gameObject.transform.localPosition = to;
        return new LTDescr();
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
    {
        var position = gameObject.transform.localPosition;
        position.x = to;
        gameObject.transform.localPosition = position;
        return new LTDescr();
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        gameObject.transform.eulerAngles = to;
        return new LTDescr();
    }

    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        TweenUpdater.Later(callback);
        return new LTDescr();
    }

    /// <summary>
    /// LeanTween's cancel overloads stop the matching tweens, and with callOnComplete run their
    /// on-complete; both do nothing here, so an on-complete queued by setOnComplete still runs next
    /// frame.
    /// </summary>
    public static void cancel(GameObject gameObject)
    {
    }

    public static void cancel(int uniqueId, bool callOnComplete = false)
    {
    }
}
