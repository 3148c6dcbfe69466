/*
 * Gives each subclass a lazily found static instance: the first Instance read searches the scene
 * for T, caches the first hit and logs an error when several exist. OnDestroy clears the cache so
 * a later lookup searches again.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Component {

    /// <summary>
    /// Static per closed generic type, so each T keeps its own cache.
    /// </summary>
    protected static T _instance;

    public static T Instance {
        get {
            if (_instance == null) {
                T[] results = FindObjectsOfType ( typeof (T) ) as T [];
                if ( results.Length != 0 ) {
                    _instance = results[0];
                }

                if ( results.Length > 1 ) {
                    Debug.LogError ("There is more than one " + typeof(T).Name 
                                  +  " in the scene.");
                }
            }

            return _instance;
        }
    }

    private void OnDestroy()
    {
        if(_instance == this) {
            _instance = null;
        }
    }
}
