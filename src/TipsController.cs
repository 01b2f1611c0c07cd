using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipsController : MonoBehaviour
{
    public Transform loading;
    List<TipJson> tipsToShow;
    public Text txtTips;
    int prevRnd = -1;
    void Start()
    {
        tipsToShow = Singleton<DataManager>.Instance.LisTips;
        Invoke("ShowTips", 0.5f);
    }

    void ShowTips()
    {
        var rnd = Random.Range(0, tipsToShow.Count);
        // Rerolls while the index equals prevRnd, which starts at -1, so any tip can come first.
        while (rnd == prevRnd && tipsToShow.Count > 1)
        {
            rnd = Random.Range(0, tipsToShow.Count);
        }
        txtTips.text = tipsToShow[rnd].content;
        prevRnd = rnd;
    }
}
