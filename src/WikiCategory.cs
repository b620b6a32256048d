/*
 * Two wiki categories, with General as the default zero value.
 */
using UnityEngine;

public enum WikiCategory
{
    General,
    Tips
}
