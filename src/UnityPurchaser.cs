using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// In-app purchases through the store: the diamond packs, then remove ads (localPrice[3]). A paid
/// purchase is granted and saved; any other answer leaves the profile as it was.
/// </summary>
public class UnityPurchaser : Singleton<UnityPurchaser>
{
    [Header("Products: diamond packs, then remove ads")]
    public string[] productIds = { "diamond_100", "diamond_550", "diamond_1200", "remove_ads" };
    public int[] diamonds = { 100, 550, 1200 };
    public string[] localPrice;

    void Start()
    {
        localPrice = productIds.Select(Store.LocalPrice).ToArray();
    }

    public void BuyDiamond(int pack)
    {
        Buy(productIds[pack], data => data.diamond += diamonds[pack]);
    }

    public void BuyRemoveAds()
    {
        Buy(productIds[productIds.Length - 1], data => data.removeads = true);
    }

    void Buy(string productId, Action<UserData> grant)
    {
        Singleton<AudioController>.Instance.PlayClickSound();
        Store.Purchase(productId, paid =>
        {
            if (!paid)
            {
                Singleton<UIManager>.Instance.ShowNotify("Purchase not completed", NotifyType.AutoHide);
                return;
            }
            UserData data = Singleton<DataManager>.Instance._UserData;
            grant(data);
            Singleton<DataManager>.Instance.SaveData(data, Singleton<DataManager>.Instance.UserDataFile);
            Singleton<UIManager>.Instance.ShowNotify("Purchase successful", NotifyType.AutoHide);
        });
    }
}
