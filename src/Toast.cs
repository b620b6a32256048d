/*
 * One on-screen message that closes after a set delay or when pressed. Closing shrinks it to zero
 * scale over 0.3 s and then destroys its object.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Toast : MonoBehaviour, IPointerDownHandler
{
    public TMP_Text Text;

    public Image icon;

    /// <summary>
    /// Duration is in seconds
    /// </summary>
    /// <param name="text"></param>
    /// <param name="duration"></param>
    public void Initialize(string text, float duration)
    {
        Text.text = text;
        // WaitForSeconds follows Time.timeScale, so the auto-close timer stops while timeScale is
        // 0, even though the shrink animation ignores time scale.
        StartCoroutine(Suicide(duration));
    }
    IEnumerator Suicide(float duration)
    {
        //Destroy this after certain duration and add effects
        yield return new WaitForSeconds(duration);
        Close();
    }

    public void Close()
    {
        // Destroy runs in the tween's completion callback, so the object stays in the hierarchy
        // for the 0.3 s of the shrink.
        LeanTween.scale(gameObject.GetComponent<RectTransform>(), new Vector3(0, 0, 0), .3f).setEase(LeanTweenType.easeInOutSine)
            .setIgnoreTimeScale(true).setOnComplete(x => { Destroy(gameObject); });
    }
    
    public void OnPointerDown(PointerEventData eventData)
    {
        this.Close();
    }

}
