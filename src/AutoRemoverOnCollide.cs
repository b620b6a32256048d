using System.Linq;
using RensaTro;
using RensaTro.Buildings;
using Rotations;
using UnityEngine;

/// <summary>
/// Removes the flora it is attached to when a building or road enters its trigger.
/// </summary>
public class AutoRemoverOnCollide : MonoBehaviour
{
    /// <summary>
    /// Colliders without a parent are ignored, which covers the preview object while the player is
    /// placing.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        // if we are being placed by the player then it might hit the preview object, we don't want to remove it
        if (other.transform.parent == null)
            return;
        
        // Buildings whose meshes or materials are named "placement" are previews and do not remove
        // the flora.
        if (other.transform.parent.gameObject.GetComponentInParent<BaseBuilding>() != null && !PreviewMaterial(other.gameObject))
        {
            Remove();
            return;
        }

        // if we collide with another road, we need to delete ourselves
        if (other.transform.parent.gameObject.GetComponent<RoadOrientationManager>() != null)
        {
            Remove();
        }
    }

    private bool PreviewMaterial(GameObject other)
    {
        // Checks all mesh renderers under the collider's grandparent, so the collider must be at
        // least two levels deep.
        return other.transform.parent.parent
            .GetComponentsInChildren<MeshRenderer>().ToList()
            .Any(x => x.name.ToLower().Contains("placement") ||
                      x.material.name.ToLower().Contains("placement"));
    }

    private void Remove()
    {
        MonoSingleton<World>.Instance.RemoveFlora(gameObject);
    }
}
