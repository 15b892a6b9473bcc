using UnityEngine;

/// <summary>
/// Returns the first T in the scene and creates one when none exists. It returns null once the
/// application is quitting or after the instance has been destroyed.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static readonly object _lock = new object();
    private static T _instance;
    private static bool _isApplicationQuitting = false;
    public static T Instance
    {
        get
        {
            // Prevents a new GameObject from being created during shutdown, when the scene is
            // being torn down.
            if (_isApplicationQuitting)
            {
                return null;
            }
            lock (_lock)
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));

                    // When duplicates exist the first one found is kept and the others stay until
                    // their own Awake destroys them.
                    if (FindObjectsOfType(typeof(T)).Length > 1)
                    {
                        Debug.LogError("[Singleton] Something went really wrong " +
                            " - there should never be more than 1 singleton!" +
                            " Reopening the scene might fix it.");
                        return _instance;
                    }

                    if (_instance == null)
                    {
                        GameObject singleton = new GameObject();
                        _instance = singleton.AddComponent<T>();
                        _instance.name = typeof(T).ToString() + " (Singleton)";

                        Debug.Log("[Singleton] An instance of " + typeof(T) +
                            " is needed in the scene, so '" + singleton +
                            "' was created.");
                    }
                    else
                    {
                        Debug.Log("[Singleton] Using instance already created: " + _instance.gameObject.name);
                    }
                }
                return _instance;
            }
        }
    }

    // Awake is called when the script instance is being loaded
    protected virtual void Awake()
    {

        if (_instance == null)
        {
            _instance = this as T;
            // Only types marked IPersistentSingleton survive scene loads; all others are destroyed
            // along with their scene.
            if (this is IPersistentSingleton)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
        else if (_instance != this)
        {
            Destroy(gameObject); // Destroy duplicate instances
        }
    }


    private void OnEnable()
    {
        _isApplicationQuitting = false;
    }
    private void OnApplicationQuit()
    {
        _isApplicationQuitting = true;
    }
    private void OnDestroy()
    {
        // Only the instance itself sets the flag, not a discarded duplicate, so Instance returns
        // null until an instance's OnEnable runs again.
        if (_instance == this)
        {
            _isApplicationQuitting = true;
        }
    }
}
