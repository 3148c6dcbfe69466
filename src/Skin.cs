/*
 * Defines an asset storing a skin's name, lock state, visual slot, mesh and material indices and
 * bounds, all serialized to JSON by SaveScriptable.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "new Skin", menuName = "Skin")]
public class Skin : ScriptableObject
{
    //Name
    public string skinName;
    /// <summary>
    /// SaveScriptable sets 2 for skins within the unlocked count.
    /// </summary>
    public int locked;
    public int visualIndex;

    [Space]
    [Header("Model")]
    public int meshIndex;
    public int materialIndex;
    
    [Space]
    [Header("Bounds")]
    public Vector3 center;
    public Vector3 extent;
}
