// Stand-in for Unity Addressables: InstantiateAsync loads through EngineHost.LoadAsset and completes on the loop's next frame.
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true) =>
            AsyncOperationHandle<GameObject>.Later(() => Object.Instantiate((GameObject)EngineHost.LoadAsset(key?.ToString(), typeof(GameObject)), parent, instantiateInWorldSpace));
    }
}
