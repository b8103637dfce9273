using System;

public class SaveGameMetadata
{
    /********************************************************************************************/

    public bool IsLoadableVersion
    {
        get
        {
            // Only versions 1 through 8 can be loaded; 0, negative and higher versions are
            // rejected.
            return (Version >= 1 && Version <= 8);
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
