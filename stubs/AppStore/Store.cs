// Stands in for the app store behind billing (Google Play, the App Store): its product list,
// purchases and consumption. It answers unpaid: every purchase comes back cancelled, unless a
// test's own call to payNextPurchase() makes the next one paid.
using System.Collections.Generic;

namespace AppStore {
  public static class Store {
    /// <summary>The products on sale, SKU -> the price the store shows. Set up in the store itself; none here.</summary>
    public static readonly Dictionary<string, string> products = new Dictionary<string, string>();

    static readonly HashSet<string> owned = new HashSet<string>();
    static bool nextPaid;
    static int orders;

    /// <summary>Test switch: the next purchase is paid.</summary>
    public static void payNextPurchase() => nextPaid = true;

    /// <summary>Buys a product: true if it was paid (then it is owned until consumed); the receipt either way.</summary>
    public static bool purchase(string sku, out string receipt) {
      var paid = nextPaid;
      nextPaid = false;
      if (paid) owned.Add(sku);
      receipt = $"{{\"orderId\":\"{++orders}\",\"productId\":\"{sku}\",\"paid\":{(paid ? "true" : "false")}}}";
      return paid;
    }

    public static bool owns(string sku) => owned.Contains(sku);

    /// <summary>Uses up an owned product so it can be bought again; false if it is not owned.</summary>
    public static bool consume(string sku) => owned.Remove(sku);
  }
}
