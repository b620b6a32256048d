// Stand-in for UnityEngine.Ray (engine value type): an origin and a unit direction, members the game calls only.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.Normalized();
        }

        public Vector3 origin { get; }
        public Vector3 direction { get; }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }
}
