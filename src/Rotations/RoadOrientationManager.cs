/*
 * Builds the visual for one road tile. It picks one of fifteen shape prefabs, rotates the parent
 * and instantiates the prefab, then registers the result with World through WorldDataHelper. It
 * also manages a one-time raise onto a bridge over water and a spring that can be shown and
 * animated. RemoveIfNeeded hands the previous model to World.RemoveRoad before each rebuild and
 * when the component is destroyed.
 */
using System.Collections.Generic;
using Orientations;
using System;
using DefaultNamespace;
using ModTool;
using UnityEngine;

namespace Rotations
{
    public class RoadOrientationManager : MonoBehaviour
    {
        /// <summary>
        /// The model last instantiated by FixOrientation, which is later passed to RemoveIfNeeded.
        /// </summary>
        private GameObject _currentOrientation;
        
        [SerializeField] private GameObject roadParent;
        [SerializeField] private GameObject straightRoadPrefab;
        [SerializeField] private GameObject tRoadPrefab;
        [SerializeField] private GameObject lRoadPrefab;
        [SerializeField] private GameObject crossRoadPrefab;
        [SerializeField] private GameObject oneCornerRoadPrefab;
        [SerializeField] private GameObject twoCornersRoadPrefab;
        [SerializeField] private GameObject threeCornersRoadPrefab;
        [SerializeField] private GameObject singleSideRoadPrefab;
        [SerializeField] private GameObject lFullRoadPrefab;
        [SerializeField] private GameObject fullRoadPrefab;
        [SerializeField] private GameObject endRoadPrefab;
        [SerializeField] private GameObject standaloneRoadPrefab;
        [SerializeField] private GameObject cornerSideRoadPrefab;
        [SerializeField] private GameObject cornerSideRoadMirrorPrefab;
        [SerializeField] private GameObject twoCornersRoadDiagonalPrefab;
        [SerializeField] private GameObject spring;
        [SerializeField] private GameObject bridge;
        
        private Animator _springAnimator;
        private AudioSource _springAudioSource;
        /// <summary>
        /// Set once when the bridge is first built. It guards against lifting the tile a second
        /// time.
        /// </summary>
        private bool _isBuiltOnWater;
        private Vector3 _rotationOffset;

        public void Awake()
        {
            // The spring's Animator and AudioSource are cached here because PlayYeet uses both.
            _springAnimator = spring.GetComponent<Animator>();
            _springAudioSource = spring.GetComponent<AudioSource>();
            // The authored parent rotation, to which FixOrientation adds its yaw.
            _rotationOffset = roadParent.transform.localRotation.eulerAngles;
            StartCoroutine(CleanUp());
        }

        public bool IsBuiltOnWater()
        {
            return _isBuiltOnWater;
        }

        private System.Collections.IEnumerator CleanUp()
        {
            // After one second, the Rigidbody and BoxCollider on this object are destroyed.
            yield return new WaitForSeconds(1);
            Destroy(gameObject.GetComponent<Rigidbody>());
            Destroy(gameObject.GetComponent<BoxCollider>());
        }

        /// <summary>
        /// The old model is handed off first, then the new prefab is chosen, placed and registered.
        /// The spring is set last, on every call.
        /// </summary>
        public void FixOrientation(RoadOrientation orientation, float rotation, bool buildBridge, bool buildSpring)
        {
            RemoveIfNeeded();

            // Orientations with no case, including any value outside the list, fall back to the
            // standalone prefab.
            var orientationPrefab = orientation switch
            {
                RoadOrientation.StraightRoad => straightRoadPrefab, 
                RoadOrientation.TRoad => tRoadPrefab, 
                RoadOrientation.LRoad => lRoadPrefab, 
                RoadOrientation.CrossRoad => crossRoadPrefab,
                RoadOrientation.OneCornerRoad => oneCornerRoadPrefab, 
                RoadOrientation.TwoCornersRoad => twoCornersRoadPrefab, 
                RoadOrientation.ThreeCornersRoad => threeCornersRoadPrefab,
                RoadOrientation.SingleSideRoad => singleSideRoadPrefab,
                RoadOrientation.LFullRoad => lFullRoadPrefab, 
                RoadOrientation.FullRoad => fullRoadPrefab, 
                RoadOrientation.EndRoad => endRoadPrefab, 
                RoadOrientation.StandaloneRoad => standaloneRoadPrefab,
                RoadOrientation.CornerSideRoad => cornerSideRoadPrefab,
                RoadOrientation.CornerSideRoadMirror => cornerSideRoadMirrorPrefab,
                RoadOrientation.TwoCornersRoadDiagonal => twoCornersRoadDiagonalPrefab, 
                _ => standaloneRoadPrefab,
            };

            // The tile rises one unit and shows the bridge only the first time a bridge is
            // requested. Later calls leave the height and the bridge as they are, even when
            // buildBridge is false.
            if (buildBridge && !_isBuiltOnWater)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y + 1f, transform.position.z);
                bridge.SetActive(buildBridge);
                _isBuiltOnWater = buildBridge;
            } 

            // Only Y takes the requested rotation on top of the recorded offset.
            roadParent.transform.localRotation = Quaternion.Euler(new Vector3(_rotationOffset.x, _rotationOffset.y + rotation, _rotationOffset.z));

            _currentOrientation = Instantiate(orientationPrefab, roadParent.transform);
            // Registering the model with World here is the counterpart of RemoveRoad in
            // RemoveIfNeeded.
            WorldDataHelper.RegisterRoad(MonoSingleton<World>.Instance, _currentOrientation);


            // The spring's visibility follows buildSpring on every call, unlike the bridge.
            spring.SetActive(buildSpring);
        }

        private void RemoveIfNeeded()
        {
            if (_currentOrientation != null)
            {
                MonoSingleton<World>.Instance.RemoveRoad(_currentOrientation);
            }
        }

        /// <summary>
        /// Points the spring along the horizontal direction in steps of 90 degrees, then fires the
        /// "Yoink" trigger and plays the sound. If |x| &lt; 0.1, the z sign decides: (0.05, 0, -1)
        /// gives 180. Otherwise the x sign decides: (-1, 0, 0) gives 270 and (1, 0, 0) gives 90.
        /// </summary>
        internal void PlayYeet(Vector3 direction)
        {
            var rotation = Math.Abs(direction.x) < 0.1
                ? direction.z > 0 ? 0 : 180
                : direction.x < 0
                    ? 270
                    : 90;
            spring.transform.rotation = Quaternion.Euler(new Vector3(0, rotation, 0));
            _springAnimator.SetTrigger("Yoink");
            _springAudioSource.Play();
        }

        private void OnDestroy()
        {
            // Hands the last model to World.RemoveRoad, so World is not left holding a model from
            // a destroyed tile.
            RemoveIfNeeded();
        }
    }
}
