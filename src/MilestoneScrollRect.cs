/*
 * Extends a scroll rect so that scrolling while the zoom input is held scales the content in fixed
 * steps between a minimum and a maximum. Start applies the initial scale. Each scroll step then
 * changes both x and y by the increment and shifts the anchored position, so the point under the
 * cursor stays roughly where it was.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MilestoneScrollRect : ScrollRect
{
    [SerializeField] private float _minimumScale = .5f;
    [SerializeField] private float _initialScale = 1f;
    [SerializeField] private float _maximumScale = 3f;
    [SerializeField] private float _scaleIncrement = .25f;

    public float InitialScale => _initialScale;

    [HideInInspector] private Vector3 _scale;

    protected override void Start()
    {
        base.Start();
        
        _scale.Set(_initialScale, _initialScale, 1f);
        content.localScale = _scale;
    }

    public override void OnScroll(PointerEventData eventData)
    {
        // The base scroll behaviour is never called, so the wheel only zooms, and without the zoom
        // input held it does nothing.
        if (!MonoSingleton<ControlsManager>.Instance.Get(InputAction.Zoom, InputActionType.Button))
        {
            return;
        }
        
        Vector2 localPoint = new Vector2(0, 0);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(content, MonoSingleton<ControlsManager>.Instance.GetMousePosition(),
            null, out localPoint);

        //Only handle scrolling if it's in the scrolling direction.
        float scroll = eventData.scrollDelta.y;
        // The limit is checked before stepping. With 0.5 to 3 and a step of 0.25 the scale stops
        // exactly at 3, but a step that does not divide the range evenly can pass the maximum by
        // less than one step.
        if (scroll > 0 && _scale.x < _maximumScale)
        {
            //scroll up
            _scale.Set(_scale.x + _scaleIncrement, _scale.y + _scaleIncrement, 1f);
            content.localScale = _scale;
            // The cursor's point sits localPoint away from the pivot, so one extra step of scale
            // moves it by localPoint * increment. For example, local (100, 0) with step 0.25
            // shifts the content 25 units left to compensate.
            content.anchoredPosition -= localPoint * _scaleIncrement;
        }
        else if (scroll < 0 && _scale.x > _minimumScale)
        {
            //scroll down
            _scale.Set(_scale.x - _scaleIncrement, _scale.y - _scaleIncrement, 1f);
            content.localScale = _scale;
            content.anchoredPosition += localPoint * _scaleIncrement;
        }
    }
}
