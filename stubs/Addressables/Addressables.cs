// Stand-in for Unity Addressables: InstantiateAsync and LoadAssetAsync load through EngineHost.LoadAsset and complete on the
// loop's next frame, or at once when waited for.
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true) =>
            AsyncOperationHandle<GameObject>.Later(() => Object.Instantiate((GameObject)EngineHost.LoadAsset(key?.ToString(), typeof(GameObject)), parent, instantiateInWorldSpace));

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            AsyncOperationHandle<TObject>.Later(() => (TObject)(object)EngineHost.LoadAsset(key?.ToString(), typeof(TObject)));
    }
}
