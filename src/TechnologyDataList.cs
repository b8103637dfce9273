/*
 * Asset list type that holds TechnologyData entries.
 */
using UnityEngine;

public class TechnologyDataList : ScriptableObjectList<TechnologyData> {
}
