/// <summary>
/// Five tabs, Music through Setting, with values 0 to 4.
/// </summary>
public enum Tab
{
    Music,
    Bar,
    Background,
    Ranking,
    Setting
}
