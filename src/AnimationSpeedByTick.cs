/*
 * Keeps an Animator's playback speed equal to the tick rate on each tick. While animations are
 * disabled in the game options, it holds the speed at zero.
 */
using RensaTro;
using UnityEngine;

public class AnimationSpeedByTick : MonoBehaviour
{
    [SerializeField]
    public Animator animator;
    
    void Start()
    {
        MonoSingleton<EventManager>.Instance.Tick += OnTick;
        // Runs once right away so the speed is set before the first tick arrives.
        OnTick(this, System.EventArgs.Empty);
    }
    
    private void OnTick(object sender, System.EventArgs e)
    {
        if (MonoSingleton<GameOptionsManager>.Instance.EnableAnimations && animator)
        {
            animator.speed = MonoSingleton<TickManager>.Instance.TicksPerSecond;
        }
        else
        {
            if (animator)
                animator.speed = 0;
        }
    }
    void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.Tick -= OnTick;
    }
}
