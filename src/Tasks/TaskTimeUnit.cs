/*
 * Task time units, in order: game ticks, days and years.
 */
using UnityEngine;

namespace Tasks
{
    public enum TaskTimeUnit
    {
        Tick,
        Day,
        Year
    }
}
