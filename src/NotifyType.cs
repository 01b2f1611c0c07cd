/*
 * Three notification modes: AutoHide, TapToHide and ShowShopIAP, with values 0 to 2.
 */
using UnityEngine;
using UnityEngine.UI;

public enum NotifyType
{
    AutoHide,
    TapToHide,
    ShowShopIAP
}
