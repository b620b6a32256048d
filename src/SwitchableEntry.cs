/*
 * One switchable option: a sprite paired with a model object.
 */
using UnityEngine;

[System.Serializable]
public class SwitchableEntry
{
	[SerializeField]
	public Sprite entrySprite;

	[SerializeField]
	public GameObject model;
}
