// Stand-in for UnityEngine.AddressableAssets.Addressables: loads the asset files of the assets folder by key or label, at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public enum MergeMode
        {
            Union = 1,
            Intersection = 2
        }

        /// <summary>
        /// The first asset of the type whose key or label is the key. With none, an art type (any engine object type but
        /// ScriptableObjects) gets a blank placeholder, standing for art that exists; a data type fails with an
        /// InvalidKeyException and a null result.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var type = typeof(TObject);
            var asset = AssetFile.Matching(key.ToString()).OfType<TObject>().FirstOrDefault();
            if (asset != null)
                return new AsyncOperationHandle<TObject>(asset);
            if (typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type))
                return new AsyncOperationHandle<TObject>((TObject)(object)AssetFile.Placeholder(key.ToString(), type));
            return new AsyncOperationHandle<TObject>(default, new InvalidKeyException(key));
        }

        // The callers pass label pairs here that select the assets carrying both labels.
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) =>
            key is IEnumerable keys && !(key is string)
                ? LoadAssetsAsync(keys, callback, MergeMode.Intersection)
                : LoadAssetsAsync(new[] { key }, callback, MergeMode.Union);

        /// <summary>The assets of the type matching every key (Intersection) or any key (Union); each goes to the callback.</summary>
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IEnumerable keys, Action<TObject> callback,
            MergeMode mode)
        {
            IEnumerable<Object> merged = null;
            foreach (var key in keys)
            {
                var found = AssetFile.Matching(key.ToString());
                merged = merged == null ? found : mode == MergeMode.Intersection ? merged.Intersect(found) : merged.Union(found);
            }
            var assets = (merged ?? Enumerable.Empty<Object>()).OfType<TObject>().ToList();
            if (callback != null)
                assets.ForEach(callback);
            return new AsyncOperationHandle<IList<TObject>>(assets);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null,
            bool instantiateInWorldSpace = false, bool trackHandle = true) =>
            new AsyncOperationHandle<GameObject>(
                Object.Instantiate(LoadAssetAsync<GameObject>(key).WaitForCompletion(), parent, instantiateInWorldSpace));

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation,
            Transform parent = null, bool trackHandle = true) =>
            new AsyncOperationHandle<GameObject>(
                Object.Instantiate(LoadAssetAsync<GameObject>(key).WaitForCompletion(), position, rotation, parent));
    }
}
