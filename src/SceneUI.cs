/// <summary>
/// Five UI screens, Loading through Downloading, with values 0 to 4.
/// </summary>
public enum SceneUI
{
    Loading,
    Menu,
    Game,
    Tutorial,
    Downloading
}
