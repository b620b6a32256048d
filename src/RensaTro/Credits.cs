/*
 * Shows a credits panel whose text scrolls upward at scrollSpeed per second until it passes a
 * height threshold, then hides and resets itself. Show starts a run, and the close button ends one
 * early.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RensaTro
{
	public class Credits : MonoBehaviour
	{
		public bool play;
		public RectTransform textTrans;
		public TMP_Text text;
		public TextAsset creditsFile;
		public Button closeButton;
		public GameObject content;
		public float y { get; set; }
		public float scrollSpeed;
		Vector2 startingPos;
		private bool set;

		void Start()
		{
			closeButton.onClick.AddListener(Close);
		}
		public void Show()
		{
			content.SetActive(true);
			Play();
		}

		public void Close()
		{
			content.SetActive(false);
			play = false;
			set = false;
			this.startingPos = Vector2.zero;
			textTrans.anchoredPosition = this.startingPos;
			y = 0;
		}
		public void Play()
		{

			text.SetText(creditsFile.text);
			play = true;
			this.set = false;

		}

		public void Update()
		{
			if (!play)
			{
				// While idle, the text is emptied every frame.
				text.SetText("");
				return;
			}

			// The text is measured once per run, after forcing a canvas and layout rebuild so that
			// sizeDelta reflects the new text. The start position then moves down by half that
			// height.
			if (!this.set)
			{
				Canvas.ForceUpdateCanvases();
				this.GetComponentInChildren<ContentSizeFitter>().SetLayoutVertical();
				startingPos -= new Vector2(0, textTrans.sizeDelta.y / 2f);
				this.set = true;
			}
			y += Time.deltaTime * scrollSpeed;
			textTrans.anchoredPosition = startingPos + new Vector2(0, y);
			if (textTrans.anchoredPosition.y >= textTrans.sizeDelta.y/2f + 1080f)
			{
				play = false;
				Close();
			}
		}

		void OnDestroy()
		{
			closeButton.onClick.RemoveAllListeners();
		}
	}
}
