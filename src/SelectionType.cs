/*
 * Selection target kind: either a road or a building.
 */
using UnityEngine;

public enum SelectionType
{
    Road,
    Building
}
