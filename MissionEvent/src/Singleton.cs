using UnityEngine;

/// <summary>
/// Base of the game's managers: one component per type, reached through Instance. Instance is null
/// while no such component exists; it is never created on demand. T may also be a component from
/// outside the game (the asset bundle manager), found the same way.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // Subclasses with their own Awake skip the registration below, so fall back to a search.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if (_instance == null)
        {
            _instance = this as T;
        }
        else if (_instance != this)
        {
            GameLog.LogWarning("A second " + typeof(T).Name + " was created; destroying it.");
            Destroy(gameObject);
            return;
        }
        onAwake();
    }

    protected virtual void onAwake()
    {
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
