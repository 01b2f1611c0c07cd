/*
 * Lists the click failure kinds: UriInvalid, UriUnrecognized, AgeGateFailure and Internal.
 */
namespace ChartboostSDK
{
    public enum CBClickError
    {
        UriInvalid,
        UriUnrecognized,
        AgeGateFailure,
        Internal
    }

}
