// Stand-in for UnityEngine.InputSystem.PlayerInput: holds the action asset the game polls.
namespace UnityEngine.InputSystem
{
    public class PlayerInput : MonoBehaviour
    {
        [SerializeField] private InputActionAsset _actions;

        public InputActionAsset actions
        {
            get => _actions;
            set => _actions = value;
        }
    }
}
