/*
 * Reward kinds from None through X2Daily, with values 0 to 8.
 */
namespace Evvezo.Utils
{
    public enum TypeReward
    {
        None,
        Ruby,
        Song, 
        Bar,
        Background,
        DoubleReward,
        Rewind,
        Diamond20,
        X2Daily
    }
}
