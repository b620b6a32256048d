// Stand-in for UnityEngine.Gradient (engine colour ramp): colour keys blended linearly, members the game calls only.
using System;

namespace UnityEngine
{
    [Serializable]
    public class Gradient
    {
        // Key times in [0, 1], ascending, with their colours; Unity's default is white to white.
        [SerializeField] private float[] _times = { 0f, 1f };
        [SerializeField] private Color[] _colors = { Color.white, Color.white };

        public Color Evaluate(float time)
        {
            int last = Math.Min(_times.Length, _colors.Length) - 1;
            if (last < 0)
            {
                return Color.white;
            }

            int i = 0;
            while (i < last && _times[i + 1] < time)
            {
                i++;
            }

            if (i == last || time <= _times[i])
            {
                return _colors[i];
            }

            return Color.Lerp(_colors[i], _colors[i + 1], (time - _times[i]) / (_times[i + 1] - _times[i]));
        }
    }
}
