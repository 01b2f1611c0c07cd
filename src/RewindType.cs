/// <summary>
/// Two rewind cases, Gameover and Gamewin, with values 0 and 1.
/// </summary>
public enum RewindType
{
    Gameover,
    Gamewin
}
