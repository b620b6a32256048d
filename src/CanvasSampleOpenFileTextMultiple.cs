/*
 * Lets the user pick any number of files of any type, reads them one after another through WWW,
 * and shows their joined text once all are loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using SFB;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileTextMultiple : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    public void OnPointerDown(PointerEventData eventData) { }

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", "", true);

        if (paths.Length > 0)
        {
            List<string> urls = new List<string>(paths.Length);
            for (int i = 0; i < paths.Length; i++)
            {
                // Native paths are turned into absolute file URIs so WWW can open them.
                urls.Add(new System.Uri(paths[i]).AbsoluteUri);
            }
            StartCoroutine(OutputRoutine(urls.ToArray()));
        }
    }

    private IEnumerator OutputRoutine(string[] urlArr)
    {
        string outputText = "";
        for (int i = 0; i < urlArr.Length; ++i)
        {
            var loader = new WWW(urlArr[i]);
            yield return loader;
            // Texts are appended with no separator; for example, files holding "ab" and "cd" give
            // "abcd".
            outputText += loader.text;
        }

        output.text = outputText;
    }

}
