/*
 * Keyed object store whose lookups return null on a miss and whose Remove ignores absent keys.
 */
using System.Collections.Generic;

public class ObjectPoolDictionary<T, K> where K : class
{
    protected Dictionary<T, K> dictObject = new Dictionary<T, K>();

    public int Count
    {
        get { return dictObject.Count; }
    }

    public Dictionary<T, K>.ValueCollection Values
    {
        get { return this.dictObject.Values; }
    }

    public void Add(T _key, K _object)
    {
        // Indexer assignment replaces an existing entry instead of throwing the way Dictionary.Add
        // does.
        dictObject[_key] = _object;
    }

    public void Remove(T _key)
    {
        // An absent key is ignored.
        if (dictObject.ContainsKey(_key))
        {
            dictObject.Remove(_key);
        }
    }

    /// <summary>
    /// key에 해당하는 오브젝트를 반환 (없으면 null)
    /// </summary>
    public K Find(T _key)
    {
        K pObj;
        if (dictObject.TryGetValue(_key, out pObj))
        {
            return pObj;
        }
        return null;
    }

    // 해당 키 존재 여부 확인
    public bool Contains(T _key)
    {
        return this.dictObject.ContainsKey(_key);
    }

    // 해당 오브젝트 존재 여부 확인
    public bool ContainsObject(K _object)
    {
        // ContainsValue scans every entry, so its cost grows with Count.
        return this.dictObject.ContainsValue(_object);
    }


    public void RefineNull()
    {
        // Keys are collected first, because removing from a Dictionary while enumerating its Keys
        // throws InvalidOperationException.
        List<T> keyList = new List<T>();
        foreach (T key in dictObject.Keys)
        {
            if (dictObject[key] == null)
            {
                keyList.Add(key);
            }
        }

        for (int i = 0; i < keyList.Count; i++)
        {
            dictObject.Remove(keyList[i]);
        }
    }
}
