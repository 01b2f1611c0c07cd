/// <summary>
/// Three save targets: UserData, ShopData and DailyRewardData, with values 0 to 2.
/// </summary>
public enum SaveType
{
    UserData,
    ShopData,
    DailyRewardData
}
