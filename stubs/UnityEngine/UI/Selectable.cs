// Stand-in for UnityEngine.UI.Selectable (base of the UI controls): interactable state and target image.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private Image _image;

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }

        public Image image
        {
            get => _image;
            set => _image = value;
        }

        public virtual bool IsInteractable()
        {
            return _interactable;
        }

        // Keyboard focus does not exist without a keyboard; the host types through the fields' own members.
        public virtual void Select()
        {
        }
    }
}
