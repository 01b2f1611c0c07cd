/// <summary>
/// Three game states, Playing, Pause and End, with values 0 to 2.
/// </summary>
public enum GameState
{
    Playing,
    Pause,
    End
}
