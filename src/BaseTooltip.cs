using UnityEngine;

/// <summary>
/// Keeps a tooltip next to the cursor, flipping its side so it stays on screen.
/// </summary>
public class BaseTooltip : MonoBehaviour
{
    public RectTransform rectTransform;
    public Canvas canvas;

    private void Update()
    {
        SetPosition();
    }

    public void SetPosition()
    {
        // Sets position to the bottom left of the cursor and offs it a bit
        Vector2 pos = MonoSingleton<ControlsManager>.Instance.GetMousePosition();
        // Drops 32 pixels below the cursor so the tooltip does not cover it.
        pos.y = pos.y - 32f;

        // Gets tooltip size
        Vector2 tooltipSize = rectTransform.sizeDelta * canvas.scaleFactor;
        
        var monitorWidth = Screen.width;

        // Checks tooltip size 
        float xNew = 0f;
        float yNew = 1f;
        // Would overflow the right edge: the pivot moves right so the tooltip sits left of the
        // cursor.
        if (monitorWidth - (tooltipSize.x + pos.x) < 0)
        {
            xNew = 1f;
        }

        // Would run off the bottom: the tooltip goes above the cursor and the 32-pixel offset is
        // undone.
        if (pos.y - tooltipSize.y < 0)
        {
            yNew = 0f;
            pos.y += 32f;
        }

        rectTransform.pivot = new Vector2(xNew, yNew);

        gameObject.transform.position = pos;
    }
    
    
}
