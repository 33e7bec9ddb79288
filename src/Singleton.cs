/*
 * Lazily creates one shared instance of a plain class T the first time instance is read.
 */
using UnityEngine;

/// <summary>
/// Not monoBehavior Instance
/// </summary>
public class Singleton<T> where T : class , new()
{
    static object _syncobj = new object();
    private static volatile T m_instance = null;
    // 인스턴스를 가져옵니다.
    public static T instance
    {        
        get
        {
            // Double-checked locking: the unlocked test skips the lock once the instance exists.
            // The locked test stops two threads that both saw null from each building one, and
            // volatile makes the write visible to other threads.
            if (m_instance == null)
            {
                lock (_syncobj)
                {                    
                    if (m_instance == null)
                        m_instance = new T();
                }
            }

            return m_instance;
        }
    }
}
