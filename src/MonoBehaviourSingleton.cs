/*
 * Base for scene components that should exist once, reached through a static instance property.
 * The getter finds an existing component of type T and registers it through Init, or creates a new
 * GameObject carrying T when none exists. Awake also calls Init, which keeps the first instance
 * and destroys later duplicates. After application quit no new object is created, and the getter
 * logs an error and returns null.
 */
using UnityEngine;

public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
{
    protected static T m_Instance = null;
    private static bool canCreate = true;

    public int InstanceID;
    public Transform transformS { get; private set; }
    public GameObject gameObjectS { get; private set; }

    // 인스턴스를 가져옵니다.
    public static T instance
    {
        get
        {
            if (m_Instance == null)
            {
                // FindObjectOfType skips inactive objects, so an inactive T in the scene still
                // leads to a new one being created.
                T found = FindObjectOfType(typeof(T)) as T;

                if (found == null)
                {
                    if(canCreate)
                        m_Instance = (new GameObject(typeof(T).ToString(), typeof(T))).GetComponent<T>();

                    if (m_Instance == null)
                    {
                        Debug.LogError("MonoBehaviourSingleton Instance Init ERROR - " + typeof(T).ToString());
                    }
                }
                else
                {
                    // Init sets m_Instance when it is null, so the found object becomes the
                    // instance even before its own Awake has run.
                    found.Init();
                }
            }

            return m_Instance;
        }
    }

    public virtual void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
        if (m_Instance == null)
        {
            this.transformS = transform;
            this.gameObjectS = gameObject;
            this.InstanceID = GetInstanceID();
            m_Instance = this as T;
        }
        else if (m_Instance != this)
        {
            // Destroys the whole GameObject, including every other component on it.
            GameObject.DestroyImmediate(this.gameObject);
        }
    }

    protected virtual void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }
    }

    void OnApplicationQuit()
    {
        // From here on the getter no longer creates objects; later calls get null and a logged
        // error.
        canCreate = false;
        m_Instance = null;
    }

    public static bool IsInstance()
    {
        if (m_Instance == null)
        {
            return false;
        }

        return true;
    }
    
}
