/*
 * Finds the Mouse3D on the object tagged Mouse and caches it; Reload searches again and re-caches
 * the component's camera and grid builder.
 */
namespace RensaTro.Utils
{
    public static class MouseAccessor {
        public static Mouse3D _instance;

        public static Mouse3D Get() {
            _instance = _instance ?? UnityEngine.GameObject.FindWithTag("Mouse").GetComponent<Mouse3D>();
            return _instance;
        }

        public static void Reload() {
            _instance = UnityEngine.GameObject.FindWithTag("Mouse").GetComponent<Mouse3D>();
            _instance.Reload();
        }
    }
}
