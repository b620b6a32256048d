/*
 * Keeps one instance that holds a Light and, when DrunkNight is called, fades the light's colour
 * through the colors array in order.
 */
using System.Collections;
using System.Collections.Generic;
using RensaTro.Items;
using UnityEngine;

public class LightSourceManager : MonoBehaviour
{

    public static LightSourceManager Instance;
    private Light _light;

    public float lerpDuration;

    public Color[] colors;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            _light = GetComponent<Light>();
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    internal void DrunkNight()
    {
        StartCoroutine(LerpColors());
    }

    private IEnumerator LerpColors()
    {
        if (colors.Length != 0)
        {
            // There are colors.Length - 1 fades, each lasting lerpDuration / colors.Length: 4
            // colors over 8 seconds give three 2-second fades, about 6 seconds in all.
            var dividedDuration = lerpDuration / (colors.Length);

            for (int i = 0; i < (colors.Length - 1); i++)
            {
                float t = 0;
                while (t < 1.0f + Mathf.Epsilon)
                {
                    _light.color = Color.Lerp(colors[i], colors[(i + 1)], t);
                    t += Time.deltaTime / dividedDuration;
                    yield return null;
                }

                // Sets the exact end colour, since the loop's last frame may have used a t just
                // below 1.
                _light.color = Color.Lerp(colors[i], colors[(i + 1)], 1);
            }
        }
        else
        {
            yield return null;
        }
    }
}
