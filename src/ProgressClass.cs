/*
 * A singleton loading overlay that shows a message or a percentage. It also serves as an
 * IProgress<float> sink for Steam uploads and hides itself when progress reaches 1.
 */
using System;
using TMPro;
using UnityEngine;

public class ProgressClass : MonoSingleton<ProgressClass>, IProgress<float>
{
    private float lastValue;
    public GameObject content;
    public TMP_Text progressText;

    private string progressTranslation;

    // Start is called before the first frame update
    private void Start()
    {
        progressTranslation = "Loading, please wait";
    }

    public void ShowLoading(string text = null)
    {
        content.SetActive(true);

        var actualText = string.IsNullOrEmpty(text) ? progressTranslation : text;
        progressText.SetText(actualText);
    }

    public void ShowLoading(int percent)
    {
        ShowLoading($"{progressTranslation}: {percent}%");
    }


    public void HideLoading()
    {
        content.SetActive(false);
    }

    public void Report(float value)
    {
        // Values not above the last one are ignored, and reaching 1 resets lastValue to 0 so a
        // later run can report again. For example, 0.456 shows 46%, a following 0.3 is dropped,
        // and then 1.0 hides the overlay.
        if (lastValue >= value) return;
        lastValue = value >= 1 ? 0 : value;
        if (content != null)
        {
            if (value < 1)
            {
                var percent = (int)Math.Round(value * 100);
                ShowLoading($"{progressTranslation}: {percent}%");
            }
            else
            {
                HideLoading();
            }
        }
    }
}
