/*
 * Gives each derived type one instance, created on first access and never replaced.
 */
using System;
public class Singleton<T> where T : Singleton<T>, new()
{   
    public static T Instance
    {
        get
        {
            return _Instance.Value;
        }
    }
    static Lazy<T> _Instance = new Lazy<T>(() => new T());

    public void DumbMethod()
    {
            
    }
}
