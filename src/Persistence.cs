/*
 * Writes and reads one object's state as a fixed sequence: an optional debug marker, a transform
 * flag with the local transform, the parent reference and the active flag. Each save-loadable
 * component then follows, prefixed by its registered type index. Load must consume exactly what
 * Save wrote, in the same order. PostLoad is a separate pass over the components after loading.
 */
using UnityEngine;

public class Persistence : PeriodicBehavior
{
    /********************************************************************************************/

    public GameObject Prefab { get; set; }

    public uint UniqueID { get; set; }

    /********************************************************************************************/

    public void Save(SaveWriter writer)
    {
        if (writer.DebugMarkers)
        {
            // Load checks for this fixed marker when debug markers are on, so a stream that has
            // drifted out of step fails here.
            writer.Write(268435455);
        }

        writer.Write(SaveTransform);

        if (SaveTransform)
        {
            writer.Write(transform.localPosition);
            writer.Write(transform.localRotation);
            writer.Write(transform.localScale);
        }

        writer.WriteReference(transform.parent);

        writer.Write(gameObject.activeSelf);

        var saveables = GetComponents<ISaveLoadable>();
        writer.Write(saveables.Length);

        foreach (var saveable in saveables)
        {
            // The stored value is the index into SaveLoad.ComponentTypes, not the type name, so
            // the registry order must match between saving and loading.
            int ct = ArrayUtility.IndexOf(SaveLoad.ComponentTypes, saveable.GetType());
            if (ct < 0) throw new System.Exception("Type '" + saveable.GetType().Name + "' is not registered for Save/Load.");

            writer.Write(ct);
            saveable.Save(writer);
        }
    }

    /********************************************************************************************/

    public void Load(SaveReader reader)
    {
        if (reader.DebugMarkers && reader.ReadInt32() != 268435455)
        {
            throw new System.Exception("Mismatched marker");
        }

        // The stored flag overwrites the inspector value and tells the reader whether three
        // transform values follow.
        SaveTransform = reader.ReadBoolean();

        if (SaveTransform)
        {
            transform.localPosition = reader.ReadVector3();
            transform.localRotation = reader.ReadQuaternion();
            transform.localScale = reader.ReadVector3();
        }

        // Passing false keeps the local position, rotation and scale just read, instead of
        // recomputing them to preserve world placement.
        transform.SetParent(reader.ReadReference<Transform>(), false);

        gameObject.SetActive(reader.ReadBoolean());

        int numSaveables = reader.ReadInt32();

        for (int i = 0; i < numSaveables; ++i)
        {
            int ct = reader.ReadInt32();
            var type = SaveLoad.ComponentTypes[ct];

            var obj = GetComponent(type);

            // Components missing on the loaded object are added, so their saved data still has a
            // target.
            if (obj == null)
            {
                obj = gameObject.AddComponent(type);
            }

            ((ISaveLoadable)obj).Load(reader);
        }
    }

    /********************************************************************************************/

    public void PostLoad()
    {
        var saveables = GetComponents<ISaveLoadable>();

        foreach (var saveable in saveables)
        {
            saveable.PostLoad();
        }
    }

    /********************************************************************************************/

    [Tooltip("Should this object's transform be saved?")]
    public bool SaveTransform = true;
}
