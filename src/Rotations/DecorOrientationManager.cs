/*
 * Chooses and instantiates the wall model for one decor tile. Awake fixes one random variant per
 * shape and records the parent's base rotation. FixOrientation then picks the shape's variant,
 * turns the parent by the requested yaw and instantiates the model under it. The previous instance
 * is passed to World.RemoveRoad before each rebuild and on destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Orientations;
using DefaultNamespace;
using Unity.Mathematics;
using UnityEngine;

namespace Rotations
{
    public class DecorOrientationManager : MonoBehaviour
    {
        [SerializeField] private GameObject decorParent;
        [SerializeField] private List<GameObject> straightWallPrefab;
        [SerializeField] private List<GameObject> tWallPrefab;
        [SerializeField] private List<GameObject> lWallPrefab;
        [SerializeField] private List<GameObject> crossWallPrefab;
        [SerializeField] private List<GameObject> endWallPrefab;
        [SerializeField] private List<GameObject> standaloneWallPrefab;
        
        private GameObject _currentOrientation;
        /// <summary>
        /// Indices follow the switch in FixOrientation: 0 straight, 1 T, 2 L, 3 cross, 4 end, 5
        /// standalone.
        /// </summary>
        private int[] _chosenModelPerPrefab = new int[6];
        private Vector3 _rotationOffset;
        private System.Random _random;

        public void Awake()
        {
            // The parent's authored rotation is kept, so later yaw changes are added to it instead
            // of replacing it.
            _rotationOffset = decorParent.transform.localRotation.eulerAngles;
            // One second after Awake, the Rigidbody and BoxCollider on this object are destroyed.
            StartCoroutine(CleanUp());
            _random = new System.Random();
            // A variant is drawn once per instance, so repeated calls to FixOrientation keep the
            // same look for a given shape instead of reshuffling.
            _chosenModelPerPrefab = new[]
            {
                _random.Next(straightWallPrefab.Count),
                _random.Next(tWallPrefab.Count),
                _random.Next(lWallPrefab.Count),
                _random.Next(crossWallPrefab.Count),
                _random.Next(endWallPrefab.Count),
                _random.Next(standaloneWallPrefab.Count)
            };
        }

        private System.Collections.IEnumerator CleanUp()
        {
            yield return new WaitForSeconds(1);
            Destroy(gameObject.GetComponent<Rigidbody>());
            Destroy(gameObject.GetComponent<BoxCollider>());
        }

        public void FixOrientation(DecorOrientation orientation, float rotation)
        {
            World world = MonoSingleton<World>.Instance;
            
            RemoveIfNeeded();

            // Any value outside the listed shapes falls back to the standalone variant.
            var orientationPrefab = orientation switch
            {
                DecorOrientation.StraightWall => straightWallPrefab[_chosenModelPerPrefab[0]], 
                DecorOrientation.TWall => tWallPrefab[_chosenModelPerPrefab[1]], 
                DecorOrientation.LWall => lWallPrefab[_chosenModelPerPrefab[2]],
                DecorOrientation.CrossWall => crossWallPrefab[_chosenModelPerPrefab[3]], 
                DecorOrientation.EndWall => endWallPrefab[_chosenModelPerPrefab[4]],
                DecorOrientation.StandaloneWall => standaloneWallPrefab[_chosenModelPerPrefab[5]],
                _ => standaloneWallPrefab[_chosenModelPerPrefab[5]],
            };

            // Only the Y angle changes. For example, a base yaw of 45 with rotation -90 gives -45,
            // and X and Z stay as authored.
            decorParent.transform.localRotation = Quaternion.Euler(new Vector3(_rotationOffset.x, _rotationOffset.y + rotation, _rotationOffset.z));

            // The reference is kept so that the next FixOrientation or OnDestroy can hand this
            // instance to RemoveIfNeeded.
            _currentOrientation = Instantiate(orientationPrefab, decorParent.transform);
        }

        /// <summary>
        /// Only passes the current instance to World.RemoveRoad. Nothing here destroys it or clears
        /// the field.
        /// </summary>
        private void RemoveIfNeeded()
        {
            if (_currentOrientation != null)
            {
                MonoSingleton<World>.Instance.RemoveRoad(_currentOrientation);
            }
        }

        private void OnDestroy()
        {
            RemoveIfNeeded();
        }
    }
}
