using System;
using UnityEngine;

/// <summary>
/// One model variant of a building or road, with the sprite shown for it in the menus.
/// </summary>
[Serializable]
public class ModelDefinition
{
    public Sprite icon;
    public GameObject model;
}
