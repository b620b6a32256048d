/*
 * Shows a resource's icon on a world-space image. The image drifts one unit along its local
 * negative z axis over the given time while turning to face the same way as the main camera. It is
 * then hidden and moved back to where it started.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class FloatingPopup : MonoBehaviour
{
    public GameObject img;

    public void ShowItem(RensaTro.Items.ResourceBase def, float duration)
    {
        var resourceKey = def.GetResourceKey(def.MaterialItemTypeIds.FirstOrDefault());
        img.GetComponent<Image>().sprite = resourceKey.Sprite;

        StartCoroutine(MoveOverSeconds(img, new Vector3(0, 0, -1), duration));
    }

    public IEnumerator MoveOverSeconds(GameObject objectToMove, Vector3 end, float seconds)
    {
        objectToMove.transform.rotation =
            Quaternion.LookRotation(Camera.main.transform.forward);
        img.SetActive(true);
        float elapsedTime = 0f;
        // The start position is saved so the image can be put back at the end, ready to be shown
        // again.
        Vector3 startingPos = new Vector3(objectToMove.transform.localPosition.x, objectToMove.transform.localPosition.y, objectToMove.transform.localPosition.z);
        while (elapsedTime < seconds)
        {
            // The blend factor is elapsed time divided by duration. With a 2 second duration, 0.5
            // seconds in, the image is a quarter of the way to the end point.
            objectToMove.transform.localPosition = Vector3.Lerp(startingPos, startingPos + end, (elapsedTime / seconds));
            objectToMove.transform.rotation =
            Quaternion.LookRotation(Camera.main.transform.forward);
            elapsedTime += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        objectToMove.transform.localPosition = startingPos + end;
        objectToMove.transform.rotation =
            Quaternion.LookRotation(Camera.main.transform.forward);
        img.SetActive(false);
        objectToMove.transform.localPosition = startingPos;
    }
}
