using UnityEngine;

/// <summary>
/// A named colour shared between objects.
/// </summary>
[CreateAssetMenu]
public class GlobalColor : ScriptableObject
{
    public Color Color = Color.white;
}
