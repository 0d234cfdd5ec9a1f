using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using AppStore;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame {
  /// <summary>A product's purchase state, kept in the player prefs, and its store details.</summary>
  public interface IPrefStoredPurchase {
    IRxVal<bool> purchased { get; }
    IRxVal<Option<LORVARELSku>> details { get; }
  }

  public interface IPrefStoredPurchaseProvider {
    IPrefStoredPurchase getPurchase(string sku);
  }

  /// <summary>Billing where the platform supports it.</summary>
  public interface ITLPSupportedIAB : IPrefStoredPurchaseProvider {
    Future<Option<LORVARELPurchase>> purchaseProduct(string sku);
  }

  /// <summary>
  /// Billing through the app store. Supported for the supported-platform init data (the editor's
  /// too), not for DoNotInitializeInitData. A paid purchase is stored as purchased for good.
  /// </summary>
  class RealTLPIAB : ITLPIAB, ITLPSupportedIAB {
    readonly ImmutableArray<string> allSkus;
    readonly Dictionary<string, RealPrefStoredPurchase> stored = new Dictionary<string, RealPrefStoredPurchase>();
    public Future<Option<ITLPSupportedIAB>> billingSupported { get; }

    public RealTLPIAB(LORVARELAnalytics analytics, TLPIAB.InitData opts, ImmutableArray<string> skus) {
      allSkus = skus;
      billingSupported = Future.successful(
        opts is TLPIAB.SupportedPlatformInitData ? F.some<ITLPSupportedIAB>(this) : F.none<ITLPSupportedIAB>()
      );
    }

    public IImmutableList<LORVARELSku> skus =>
      allSkus.Where(Store.products.ContainsKey).Select(s => new LORVARELSku(s, Store.products[s])).ToImmutableList();
    public bool available => billingSupported.value.flatten().isDefined;
    public IEnumerable<LORVARELSku> nonConsumedSkus => skus.Where(s => Store.owns(s.sku));
    public IEnumerable<LORVARELSku> availableForPurchase => skus.Where(s => !Store.owns(s.sku));

    /// <summary>Marks what the store says is owned as purchased.</summary>
    public Future<bool> asyncRestore() {
      foreach (var sku in allSkus.Where(Store.owns)) purchaseFor(sku).applyPurchased(true);
      return Future.successful(available);
    }

    public Future<Option<LORVARELPurchase>> purchase(string sku) => purchaseProduct(sku);

    public Future<Option<LORVARELPurchase>> purchaseProduct(string sku) {
      var paid = Store.purchase(sku, out var receipt);
      if (paid) purchaseFor(sku).applyPurchased(true);
      return Future.successful(F.some(new LORVARELPurchase(
        sku, paid ? LORVARELPurchase.State.PURCHASED : LORVARELPurchase.State.CANCELLED, receipt
      )));
    }

    public IPrefStoredPurchase getPurchase(string sku) => purchaseFor(sku);

    RealPrefStoredPurchase purchaseFor(string sku) {
      if (!stored.TryGetValue(sku, out var p)) {
        stored[sku] = p = new RealPrefStoredPurchase(sku);
        if (Store.products.TryGetValue(sku, out var price)) p.setDetails(new LORVARELSku(sku, price));
      }
      return p;
    }
  }

  public static class LORVARELPurchaseExts {
    /// <summary>Uses the purchase up at the store so it can be bought again; Some(error) if the store holds none.</summary>
    public static Future<Option<string>> consume(this LORVARELPurchase purchase) =>
      Future.successful(Store.consume(purchase.sku) ? F.none<string>() : F.some($"{purchase.sku} is not owned"));
  }
}
