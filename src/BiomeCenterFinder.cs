/*
 * Computes the centers of a 5 by 5 grid of square blocks around the player, each block drawRange *
 * mapSize units wide on x and z, with y fixed at 0. The player's block is found by rounding, then
 * each of the eight directions is scaled by one and two block widths so the set fills the grid.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BiomeCenterFinder
{
    public static List<Vector2Int> neighbours8Directions = new()
    {
        new(0, 1),
        new(1, 1),
        new(1, 0),
        new(1, -1),
        new(0, -1),
        new(-1, -1),
        new(-1, 0),
        new(-1, 1)
    };
    
    public static List<Vector3Int> CalculateBiomeCenters(Vector3 playerPosition, int drawRange, int mapSize)
    {
        // Block width in world units; for example drawRange 3 and mapSize 16 give 48.
        var numberOf9 = (float) drawRange * mapSize;
        
        // Snaps to the nearest block center: x = 100 gives 100 / 48 ≈ 2.08, rounded to 2, so 96.
        var playerBlockCenter = new Vector3Int(
            Mathf.RoundToInt(playerPosition.x / numberOf9) * (int)numberOf9, 
            0, 
            Mathf.RoundToInt(playerPosition.z / numberOf9) * (int)numberOf9);

        // The offsets overlap, for example direction (0, 1) yields (0, 48) twice, so the set drops
        // duplicates and 25 distinct centers remain.
        var coords = new HashSet<Vector3Int>
        {
            playerBlockCenter
        };

        foreach (var neighbour in neighbours8Directions)
        {
            var n1 = new Vector3Int(
                playerBlockCenter.x + neighbour.x * (int)numberOf9, 
                0, 
                playerBlockCenter.z + neighbour.y * (int)numberOf9);
                
            var n2 = new Vector3Int(
                playerBlockCenter.x + neighbour.x * (int)numberOf9, 
                0, 
                playerBlockCenter.z + neighbour.y * 2 * (int)numberOf9);
                
            var n3 = new Vector3Int(
                playerBlockCenter.x + neighbour.x * 2 * (int)numberOf9, 
                0, 
                playerBlockCenter.z + neighbour.y * (int)numberOf9);
                
            var n4 = new Vector3Int(
                playerBlockCenter.x + neighbour.x * 2 * (int)numberOf9, 
                0, 
                playerBlockCenter.z + neighbour.y * 2 * (int)numberOf9);

            coords.Add(n1);
            coords.Add(n2);
            coords.Add(n3);
            coords.Add(n4);
        }

        return new List<Vector3Int>(coords);
    }
}
