using System;

public class SaveGameMetadata
{
    /********************************************************************************************/

    public bool IsLoadableVersion
    {
        get
        {
            // Only versions from the minimum supported through the current one can be loaded; 0,
            // negative and higher versions are rejected.
            return (Version >= SaveLoad.MinimumSupportedSaveVersion && Version <= SaveLoad.CurrentSaveVersion);
        }
    }

    /********************************************************************************************/

    public Guid PlaythroughId;
    public string Filename;
    public int Version;
    public DateTime LastSaveTime;
    public SaveType Type;

    /********************************************************************************************/

    public static DateTime LastSaveTimeLambda(SaveGameMetadata metadata)
    {
        return metadata.LastSaveTime;
    }
}
