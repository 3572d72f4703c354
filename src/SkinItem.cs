using UnityEngine;

/// <summary>
/// One part of a skin: whether its slot is shown, where, and the sprite name within Skin_{skinId}_{sprite}.
/// </summary>
[System.Serializable]
public class SkinItem
{
    public bool active;
    public Vector3 position;
    public string sprite;
}
