using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipsController : MonoBehaviour
{
    public Transform loading;
    List<TipJson> tipsToShow;
    public Text txtTips;
    int prevRnd;
    void Start()
    {
        tipsToShow = Singleton<DataManager>.Instance.LisTips;
        Invoke("ShowTips", 0.5f);
    }

    void ShowTips()
    {
        var rnd = 0;
        // Rerolls while the index equals prevRnd. Both start at 0, so with two or more tips, index
        // 0 is never shown.
        while (rnd == prevRnd && tipsToShow.Count > 1)
        {
            rnd = Random.Range(0, tipsToShow.Count);
        }
        txtTips.text = tipsToShow[rnd].content;
        prevRnd = rnd;
    }
}
