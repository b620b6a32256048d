using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;

/// <summary>
/// Changes surface heights in the world's chunk data and remembers every change, so a save can
/// replay them on a freshly generated world. Terraform data is a list of columns with the new
/// height in y.
/// </summary>
public static class TerraformHelper
{
    private static readonly Dictionary<Vector2Int, int> TerraformedPositions = new Dictionary<Vector2Int, int>();

    public static List<Vector3Int> TerraformData(IEnumerable<Vector2Int> positions, int height)
    {
        return positions.Select(position => position.ToVector3Int(height)).ToList();
    }

    /// <summary>
    /// Every column of the area starting at position, size.y running along z.
    /// </summary>
    public static List<Vector3Int> TerraformData(Vector3Int position, Vector2Int size, int height)
    {
        var terraformData = new List<Vector3Int>();
        for (var x = 0; x < size.x; x++)
        {
            for (var z = 0; z < size.y; z++)
            {
                terraformData.Add(new Vector3Int(position.x + x, height, position.z + z));
            }
        }

        return terraformData;
    }

    public static void RecalculateForChunks(List<Vector3Int> terraformData)
    {
        foreach (var position in terraformData)
        {
            WorldDataHelper.SetHeightForGlobalPosition(MonoSingleton<World>.Instance, position.x, position.z, position.y);
            TerraformedPositions[position.ToVector2Int()] = position.y;
        }
    }

    public static List<Vector3Int> OnSave()
    {
        return TerraformedPositions.Select(pair => pair.Key.ToVector3Int(pair.Value)).ToList();
    }

    public static void OnLoad(List<Vector3Int> terraformedPositions)
    {
        RecalculateForChunks(terraformedPositions);
    }

    public static void OnClear()
    {
        TerraformedPositions.Clear();
    }
}
