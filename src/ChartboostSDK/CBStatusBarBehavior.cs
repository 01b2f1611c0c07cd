/*
 * Three status bar modes: Ignore, RespectButtons and Respect, with values 0 to 2.
 */
namespace ChartboostSDK
{
    public enum CBStatusBarBehavior
    {
        Ignore,
        RespectButtons,
        Respect
    }

}
