/*
 * Builds the diamond shop panel. Start hides it and links each buy button to BuyDiamond with its
 * own pack number; ShowIAPShop opens it and fills in the diamonds and prices.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-app shop panel: the player's diamonds and one buy button per diamond pack, with the
/// store's prices.
/// </summary>
public class ShopIAPController : Singleton<ShopIAPController>
{
    [Header("UI")]
    public GameObject PanelIAP;
    public Text Diamond;
    public Button[] BtnBuy;
    public Text[] TxtPrice;
    public Button BtnClose;

    void Start()
    {
        PanelIAP.SetActive(false);
        BtnClose.onClick.AddListener(() => PanelIAP.SetActive(false));
        for (int i = 0; i < BtnBuy.Length; i++)
        {
            // Copied on each pass so that each listener keeps its own pack number, not the final
            // value of i.
            int pack = i;
            BtnBuy[i].onClick.AddListener(() => Singleton<UnityPurchaser>.Instance.BuyDiamond(pack));
        }
    }

    public void ShowIAPShop(UserData data)
    {
        PanelIAP.SetActive(true);
        RefreshIAPShop(data);
    }

    public void RefreshIAPShop(UserData data)
    {
        Diamond.text = data.diamond.ToString();
        for (int i = 0; i < TxtPrice.Length; i++)
        {
            // UnityPurchaser.localPrice must have at least as many entries as TxtPrice.
            TxtPrice[i].text = Singleton<UnityPurchaser>.Instance.localPrice[i];
        }
    }
}
