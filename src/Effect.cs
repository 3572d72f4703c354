/// <summary>
/// One bonus of a building: the value it changes and by how much.
/// </summary>
[System.Serializable]
public class Effect
{
    public E_EffectType type;
    public float value;
}
