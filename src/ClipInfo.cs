/*
 * Serializable audio clip paired with an allowed time range, edited as a 0 to 1 slider that
 * defaults to the full span.
 */
using RensaTro.Editor;
using UnityEngine;

[System.Serializable]
public class ClipInfo
{
    [field:SerializeField]
    public AudioClip Audio { get; set; }
    [field: MinMaxSlider(0, 1)] [field:SerializeField]
    public Vector2 TimeAllowed { get; set; } = new Vector2(0, 1);
}
