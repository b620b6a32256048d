// Stand-in for LeanTween's LTDescr: the tween is already finished, so setters return it and an on-complete callback runs in
// the next frame.
using System;

public class LTDescr
{
    private static int _lastId;

    internal LTDescr()
    {
        uniqueId = ++_lastId;
    }

    public int uniqueId { get; }

    public LTDescr setEase(LeanTweenType easeType)
    {
        return this;
    }

    public LTDescr setEaseOutQuad()
    {
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        return this;
    }

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        TweenUpdater.Later(onComplete);
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete)
    {
        TweenUpdater.Later(() => onComplete(null));
        return this;
    }
}
