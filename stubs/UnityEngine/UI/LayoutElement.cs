// Stand-in for UnityEngine.UI.LayoutElement: there is no layout here; only enabled is used.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
    }
}
