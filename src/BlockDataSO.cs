/*
 * Asset holding the texture atlas dimensions and, for each block type, the tile coordinates of its
 * top, bottom and side faces.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName ="Block Data", menuName ="Data/Block Data")]
public class BlockDataSO : ScriptableObject
{
    public float textureSizeX;
    public float textureSizeY;
    public List<TextureData> textureDataList;
}

[System.Serializable]
public class TextureData
{
    public BlockType blockType;
    public Vector2Int up;
    public Vector2Int down;
    public Vector2Int side;
    /// <summary>
    /// Both flags default to true for new entries.
    /// </summary>
    public bool isSolid = true;
    public bool generatesCollider = true;
}
