using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of a prefab, created under this object. Freed objects are deactivated; callers
/// activate what they allocate.
/// </summary>
public class GameObjectPool : MonoBehaviour
{
    [SerializeField]
    private GameObject m_prefab;

    private List<GameObject> m_free = new List<GameObject>();

    /// <summary>
    /// Raised only for newly created objects, not for reused ones.
    /// </summary>
    public event Action<GameObjectPool, GameObject> OnInitializeNewObject;

    public GameObject Allocate()
    {
        while (m_free.Count > 0)
        {
            GameObject obj = m_free[m_free.Count - 1];
            m_free.RemoveAt(m_free.Count - 1);
            if (obj)
                return obj;
        }

        GameObject created = Instantiate(m_prefab, transform);
        if (OnInitializeNewObject != null)
            OnInitializeNewObject(this, created);
        return created;
    }

    /// <summary>
    /// Freeing an object twice keeps one entry.
    /// </summary>
    public void Free(GameObject obj)
    {
        obj.SetActive(false);
        if (!m_free.Contains(obj))
            m_free.Add(obj);
    }
}
