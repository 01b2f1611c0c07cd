/// <summary>
/// Two scenes, Menu and Game, with values 0 and 1.
/// </summary>
public enum Scene
{
    Menu,
    Game
}
