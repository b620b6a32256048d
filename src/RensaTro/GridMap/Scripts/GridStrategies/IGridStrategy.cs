/*
 * Contract for a grid interaction mode covering input events, updates, preview clearing and
 * cleanup.
 */
using Events;

namespace RensaTro.GridMap.Scripts.GridStrategies
{
    public interface IGridStrategy 
    {
        void OnInputAction(object sender, InputActionEventArgs eventArgs);

        void Update();

        void ClearPreview();
        
        void CleanUp();
    }
}
