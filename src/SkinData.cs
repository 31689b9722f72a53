using UnityEngine;

/// <summary>
/// A character skin: the model a player wears, and whether the player may recolour it.
/// </summary>
public class SkinData : ScriptableObject
{
    [SerializeField]
    private Model skinPrefab;

    [SerializeField]
    private bool canChangeColor = true;

    public Model SkinPrefab { get { return skinPrefab; } }

    public bool CanChangeColor { get { return canChangeColor; } }
}
