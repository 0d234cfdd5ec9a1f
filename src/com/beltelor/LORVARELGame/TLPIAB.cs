/*
 * Defines the store-facing contract for in-app billing, the value types it trades in, and a
 * factory. A LORVARELSku is compared by both id and price, a LORVARELPurchase carries a state plus
 * the raw serialized purchase, and the InitData types select platform setup, with Android needing
 * a public key. Purchase futures yield an Option that is empty when nothing was bought, and the
 * purchased extension also empties it for states other than PURCHASED.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

/**
 * Abstraction over IAB controller.
 * 
 * Used because our IAB product stupidly depends on google only library.
 * In editor we need to have an implementation which is not dependent
 * on google classes because it blows up.
 **/
namespace com.beltelor.LORVARELGame {
  public interface ITLPIAB {
    IImmutableList<LORVARELSku> skus { get; }

    bool available { get; }
    Future<bool> asyncRestore();

    IEnumerable<LORVARELSku> nonConsumedSkus { get; }

    IEnumerable<LORVARELSku> availableForPurchase { get; }

    Future<Option<LORVARELPurchase>> purchase(string sku);
    Future<Option<ITLPSupportedIAB>> billingSupported { get; }
  }
  
  public struct LORVARELSku : IEquatable<LORVARELSku> {
    public readonly string sku;
    public readonly string price;

    public LORVARELSku(string sku, string price) {
      this.sku = sku;
      this.price = price;
    }

    public override string ToString() {
      return $"{nameof(LORVARELSku)}[{nameof(sku)}: {sku}, {nameof(price)}: {price}]";
    }

    /// <summary>
    /// Two SKUs with the same id but different prices are not equal.
    /// </summary>
    public bool Equals(LORVARELSku other) {
      return string.Equals(sku, other.sku) && string.Equals(price, other.price);
    }

    public override bool Equals(object obj) {
      return obj is LORVARELSku && Equals((LORVARELSku) obj);
    }

    public override int GetHashCode() {
      unchecked {
        // Null fields hash as 0, and unchecked lets the multiply by 397 wrap on overflow instead
        // of throwing, even in checked builds.
        return ((sku != null ? sku.GetHashCode() : 0) * 397) ^ (price != null ? price.GetHashCode() : 0);
      }
    }

    public static bool operator ==(LORVARELSku left, LORVARELSku right) {
      return left.Equals(right);
    }

    public static bool operator !=(LORVARELSku left, LORVARELSku right) {
      return !left.Equals(right);
    }
  }

  public struct LORVARELPurchase {
    public enum State {
      PURCHASED, CANCELLED, REFUNDED
    }

    public readonly string sku;
    public readonly string openIABSerialized;
    public readonly State state;

    public LORVARELPurchase(string sku, State state, string openIABSerialized) {
      this.sku = sku;
      this.state = state;
      this.openIABSerialized = openIABSerialized;
    }
  }

  public static class TLPIAB {
    public static ITLPIAB create(
      LORVARELAnalytics analytics, InitData opts, ImmutableArray<string> skus
    ) {
      // Whatever InitData is passed, including DoNotInitializeInitData, a RealTLPIAB is returned,
      // and opts is handed on unchanged.
      return new RealTLPIAB(analytics, opts, skus);
    }

    public interface InitData { }
    /// <summary>
    /// Singleton with a private constructor, like the iOS and editor variants; only AndroidInitData
    /// carries a value and allows new instances.
    /// </summary>
    public class DoNotInitializeInitData : InitData {
      public static readonly DoNotInitializeInitData instance = new DoNotInitializeInitData();
      DoNotInitializeInitData() { }
    }

    public interface SupportedPlatformInitData : InitData { }
    public class IOSInitData : SupportedPlatformInitData {
      public static readonly IOSInitData instance = new IOSInitData();
      IOSInitData() { }
    }
    public class AndroidInitData : SupportedPlatformInitData {
      public readonly string publicKey;

      public AndroidInitData(string publicKey) {
        this.publicKey = publicKey;
      }
    }
    public class EditorInitData : SupportedPlatformInitData {
      public static readonly EditorInitData instance = new EditorInitData();
      EditorInitData() { }
    }

    public static Future<Option<LORVARELPurchase>> purchased(this Future<Option<LORVARELPurchase>> fgp) {
      // Example: Some(purchase with state REFUNDED) becomes None, Some(PURCHASED) passes through,
      // and None stays None.
      return fgp.map(opt => opt.filter(gp => gp.state == LORVARELPurchase.State.PURCHASED));
    }
  }
}
