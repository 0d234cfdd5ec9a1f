/*
 * Models in-app purchase state: a SKU paired with an optional purchase, and a per-SKU purchased
 * flag held in a device-specific player preference with reactive SKU details. The stub exposes
 * only read-only views, while the internal subclass adds setters that push new purchase and detail
 * values into the same reactive cells.
 */
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame {
  public struct SKUWithPurchase {
    public readonly LORVARELSku sku;
    public readonly Option<LORVARELPurchase> purchase;

    public SKUWithPurchase(LORVARELSku sku, Option<LORVARELPurchase> purchase) {
      this.sku = sku;
      this.purchase = purchase;
    }

    /// <summary>
    /// False when there is no purchase, and also when its state is CANCELLED or REFUNDED.
    /// </summary>
    public bool isPurchased => 
      purchase.fold(false, p => p.state == LORVARELPurchase.State.PURCHASED);
  }

  public static class PrefStoredPurchaseProviderExts {
    public static IRxVal<bool> purchaseState(this IPrefStoredPurchaseProvider provider, string sku) {
      return provider.getPurchase(sku).purchased;
    }
  }

  public class StubPrefStoredPurchase : IPrefStoredPurchase {
    public string sku { get; }
    protected readonly RxRef<bool> _purchased;
    public IRxVal<bool> purchased => _purchased;

    protected readonly IRxRef<Option<LORVARELSku>> _details = RxRef.a(F.none<LORVARELSku>());
    public IRxVal<Option<LORVARELSku>> details => _details;

    public StubPrefStoredPurchase(string sku) {
      this.sku = sku;
      // The key is "purchase|" plus the SKU, so sku gems gives purchase|gems, and the default is
      // false.
      _purchased = PrefVal.player.boolean("purchase|" + sku, false, deviceSpecific: true).toRxRef();
    }
  }

  class RealPrefStoredPurchase : StubPrefStoredPurchase {
    public RealPrefStoredPurchase(string sku) : base(sku) { }

    internal void applyPurchased(bool purchased) =>
      _purchased.value = purchased;

    internal void setDetails(LORVARELSku details) {
      _details.value = details.some();
    }
  }
}
