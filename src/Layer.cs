/// <summary>
/// Three layers, Menu, Shop and Exit, with values 0 to 2.
/// </summary>
public enum Layer
{
    Menu,
    Shop,
    Exit
}
