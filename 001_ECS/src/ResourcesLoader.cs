/*
 * Loads a typed Resources asset by path and returns an instantiated copy.
 */
using UnityEngine;

public class ResourcesLoader : Singleton<ResourcesLoader>
{
    public T ResourcesLoadObj<T>(string path) where T : UnityEngine.Object
    {
        return (GameObject.Instantiate(Resources.Load(path, typeof(T))) as T);
    }
}
