/*
 * Event arguments giving the X and Z grid coordinates of a deleted road.
 */
using System;

namespace Events
{
    public class RoadDeletedEventArgs : EventArgs
    {
        public int X { get; }
        public int Z { get; }

        public RoadDeletedEventArgs(int x, int z)
        {
            X = x;
            Z = z;
        }
    }
}
