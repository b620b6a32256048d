/*
 * Decor building holding an inspector list of primary switchable entries, each pairing a sprite
 * with a model.
 */
using System.Collections.Generic;
using RensaTro;
using RensaTro.Buildings;
using UnityEngine;

public class SwitchableDecorBuilding : DecorBuilding
{
	[SerializeField]
	public List<SwitchableEntry> PrimarySwitchableContent = new List<SwitchableEntry>();

	private void Start()
	{
	}

	private void Update()
	{
	}
}
