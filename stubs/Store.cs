// Stand-in for the app store's billing service behind UnityPurchaser. It knows the products' local
// prices and answers every purchase unpaid; only a test's own call to PayNextPurchase lets one
// purchase through.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Store
{
    static readonly Dictionary<string, string> prices = new Dictionary<string, string>
    {
        { "diamond_100", "$0.99" },
        { "diamond_550", "$4.99" },
        { "diamond_1200", "$9.99" },
        { "remove_ads", "$1.99" }
    };
    static bool payNext;

    public static string LocalPrice(string productId) => prices.TryGetValue(productId, out var price) ? price : null;

    /// <summary>Answers on a later frame whether the purchase was paid.</summary>
    public static void Purchase(string productId, Action<bool> paid)
    {
        bool ok = payNext && prices.ContainsKey(productId);
        payNext = false;
        Engine.Later(() => paid(ok));
    }

    /// <summary>For tests only: the next purchase is paid.</summary>
    public static void PayNextPurchase() => payNext = true;
}
