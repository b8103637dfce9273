/*
 * A ScriptableObject base that rebuilds a Guid from a serialized byte array after Unity
 * deserializes it. It also offers empty overridable lifecycle hooks for subclasses.
 */
using System;
using UnityEngine;

public class PeriodicScriptableObject : ScriptableObject, ISerializationCallbackReceiver
{
    /********************************************************************************************/

    public void OnBeforeSerialize()
    {
        
    }

    /********************************************************************************************/

    public void OnAfterDeserialize()
    {
        // A null or empty array yields Guid.Empty instead of reaching the Guid constructor, which
        // throws unless it gets exactly 16 bytes.
        if (m_uniqueIdBytes == null || m_uniqueIdBytes.Length == 0)
        {
            UniqueID = Guid.Empty;
            return;
        }

        UniqueID = new Guid(m_uniqueIdBytes);
    }

    /********************************************************************************************/

    [SerializeField, HideInInspector]
    private byte[] m_uniqueIdBytes;
    /// <summary>
    /// In the code here this is only assigned during deserialization, and OnBeforeSerialize leaves
    /// the bytes untouched.
    /// </summary>
    public Guid UniqueID { get; private set; }

    /********************************************************************************************/

    protected virtual void Awake()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    protected virtual void OnDestroy()
    {
    }
}
