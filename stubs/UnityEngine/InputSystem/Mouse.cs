// Stand-in for UnityEngine.InputSystem.Mouse: the one mouse, moved by the host.
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();

        public Vector2Control position { get; } = new Vector2Control();

        // Stand-in only: the host moves the pointer (screen pixels).
        public void SetPosition(Vector2 position)
        {
            this.position.Set(position);
        }
    }
}
