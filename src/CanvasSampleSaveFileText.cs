/*
 * On button click, asks for a .txt save path through a native dialog, with sample as the default
 * name, and writes a fixed string there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using SFB;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    private string _data = @"Example text created by StandaloneFileBrowser";

    public void OnPointerDown(PointerEventData eventData) { }

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

	public void OnClick ()
	{
	    string path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "txt");
		// An empty or null path means nothing is written.
		if (!string.IsNullOrEmpty(path)) {
			File.WriteAllText(path, _data);
		}
    }
}
