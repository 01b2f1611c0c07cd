/// <summary>
/// Four node kinds, Mini, Normal, Big and Gift, with values 0 to 3.
/// </summary>
public enum NodeType
{
    Mini,
    Normal, 
    Big,
    Gift,

}
