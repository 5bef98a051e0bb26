/*
 * Pools inactive copies of one prefab loaded by name from Resources. The constructor can
 * pre-create a batch, and Get hands out the first free copy, creating another batch when none is
 * free. Return puts an object back on the free list without deactivating or moving it.
 */
using System.Collections.Generic;
using UnityEngine;


// a cache used by UIPrototypeManager 
internal class ResourceCache
{
    private string m_ResourceName;
    private int m_InitialCacheSize;
    private GameObject m_Prefab;
    private List<GameObject> m_FreeObjects = new List<GameObject>();

    public ResourceCache(string inName, int inInitialCacheSize)
    {
        m_ResourceName = inName;
        m_InitialCacheSize = inInitialCacheSize;

        if (m_InitialCacheSize > 0)
        {
            CreateResources(m_InitialCacheSize);
        }
    }

    ~ResourceCache()
    {
        m_Prefab = null;
        m_FreeObjects.Clear();
    }

    public GameObject Get()
    {
        if (m_FreeObjects.Count == 0)
        {
            // The refill size is the initial size, with a minimum of 1. If the resource cannot be
            // loaded, the list stays empty and null is returned.
            CreateResources(Mathf.Max(1, m_InitialCacheSize));
        }

        if (m_FreeObjects.Count > 0)
        {
            GameObject result = m_FreeObjects[0];
            m_FreeObjects.RemoveAt(0);
            return result;
        }
        return null;
    }

    public void Return(GameObject inObject)
    {
        if (inObject == null)
        {
            Debug.LogWarning("You are trying return null object");
            return;
        }

        // Null and already-free objects are rejected with a warning, so a copy is never listed
        // twice.
        if (m_FreeObjects.Contains(inObject))
        {
            Debug.LogWarning("Object [" + inObject + "] is already in Free list");
            return;
        }

        m_FreeObjects.Add(inObject);
    }

    internal void CreateResources(int inNumberOfItems)
    {
        if (m_Prefab == null)
        {
            m_Prefab = Resources.Load(m_ResourceName) as GameObject;
        }
        if (m_Prefab == null)
        {
            Debug.LogWarning("Can't initialize ResourceCache for resource : " + m_ResourceName);
            return;
        }

        for (int i = inNumberOfItems; i > 0; i--)
        {
            GameObject obj = Object.Instantiate(m_Prefab) as GameObject;
            obj.transform.parent = UIPrototypeManager.cacheTf;
            NGUITools.SetActive(obj, false);
            // The suffix is the free count before adding, so the third copy created into an empty
            // list gets 2 appended.
            obj.name += m_FreeObjects.Count.ToString();
            m_FreeObjects.Add(obj);
        }
    }

    public void Clear()
    {
        // Only free copies are destroyed; objects handed out by Get are not tracked.
        foreach (GameObject item in m_FreeObjects)
        {
            Object.Destroy(item);
        }
        m_FreeObjects = new List<GameObject>();
    }
}
