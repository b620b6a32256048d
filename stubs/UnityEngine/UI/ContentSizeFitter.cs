// Stand-in for UnityEngine.UI.ContentSizeFitter: there is no layout to fit here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        public virtual void SetLayoutVertical()
        {
        }
    }
}
