/// <summary>
/// Serializable note record: appearance time, id, duration, string index, order, type and flags.
/// </summary>
[System.Serializable]
public class NodeDefine
{
    public float timeAppear;

    public int nodeID;
    public float duration;

    public int stringIndex;

    public int noteOrder;

    public string type;

    public bool isSlash;

    public bool isShake;
    public int numberNoteID;
}
