/*
 * On button click, asks for a save location through a native dialog and writes to it a PNG
 * prepared in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using SFB;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
    public Text output;

    // Dummy texture since we can't download one in this example
    private byte[] _textureBytes;
    private void Awake()
    {
        int width = 100, height = 100;
        var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                texture.SetPixel(x, y, Color.red);
            }
        }
        texture.Apply();
        // The PNG is encoded once up front, and the 100×100 red RGB24 texture is then destroyed,
        // since only the bytes are kept.
        _textureBytes = texture.EncodeToPNG();
        Destroy(texture);
    }

    public void OnPointerDown(PointerEventData eventData) { }

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

	public void OnClick ()
	{
        string path = StandaloneFileBrowser.SaveFilePanel("Title", "", "sample", "png");
		// An empty or null path skips the write; an existing file at the path is overwritten.
		if (!string.IsNullOrEmpty(path)) {
            File.WriteAllBytes(path, _textureBytes);
		}
    }
}
