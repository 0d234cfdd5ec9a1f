// Rules of the library the game rests on (no engine): Option, RxRef/RxVal, Future, Tpl and the
// library calls with no caller in the game (GUIDE job 18) that need no engine.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Assets.Vendor.LORVARELLib.Concurrent;
using Assets.Vendor.LORVARELLib.Extensions;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Xunit;
using static com.beltelor.LORVARELGame.LORVARELPurchase.State;

namespace Dexland.Tests.Rules {
  /// <summary>
  /// Checks the functional, reactive and concurrent parts of the library directly, with no engine
  /// running. It covers Option folding and iteration, RxRef subscriptions and the zip/map chain
  /// ObstacleSpawner builds its speed from, and Future completion. It also covers Tpl equality and
  /// ordering, the SRLayers table, the random and rounding extensions, SyncOtherThreadOp timing and
  /// error handling, and the store's config, SKU and purchase-state rules. Each test builds its own
  /// values, so none depends on another.
  /// </summary>
  public class LibraryRulesTests {
    [Fact]
    public void optionFoldGetOrElseFlattenAndForeach() {
      var some = F.some(3);
      var none = F.none<int>();
      Assert.Equal("6", some.fold("empty", a => $"{a * 2}"));
      Assert.Equal("empty", none.fold("empty", a => $"{a * 2}"));
      // The lazy overload calls its function only for an empty option.
      Assert.Equal("lazy", none.fold(() => "lazy", a => "x"));
      Assert.Equal(3, some.getOrElse(9));
      Assert.Equal(9, none.getOrElse(9));
      // flatten unwraps one level: some(some(3)) becomes some(3); some(none) and none give empty.
      Assert.Equal(F.some(3), F.some(some).flatten());
      Assert.True(F.some(none).flatten().isEmpty);
      Assert.True(F.none<Option<int>>().flatten().isEmpty);
      Assert.True(F.opt<string>(null).isEmpty);
      var seen = new List<int>();
      foreach (var a in some) seen.Add(a);
      foreach (var a in none) seen.Add(a);
      // Iterating an option yields its value once when present and nothing when empty.
      Assert.Equal(new[] { 3 }, seen);
      Assert.Throws<InvalidOperationException>(() => none.get);
    }

    [Fact]
    public void rxRefNotifiesAtOnceThenOnlyOnChangedValuesUntilUnsubscribed() {
      var rx = RxRef.a(1);
      var seen = new List<int>();
      // Subscribing emits the current value 1 at once.
      var sub = rx.subscribe(seen.Add);
      rx.value = 1;
      rx.value = 2;
      rx.value = 2;
      sub.unsubscribe();
      rx.value = 3;
      // 1 again and the second 2 equal the value already held and emit nothing; 3 comes after
      // unsubscribe and is not seen.
      Assert.Equal(new[] { 1, 2 }, seen);
    }

    [Fact]
    public void changedValuesSkipsTheCurrentValueAndChangesGivesOldNewPairs() {
      var rx = RxRef.a("a");
      var values = new List<string>();
      var pairs = new List<string>();
      rx.changedValues().subscribe(values.Add);
      rx.changes().subscribe(t => pairs.Add(t._1 + ">" + t._2));
      Assert.Empty(values);
      Assert.Empty(pairs);
      rx.value = "b";
      rx.value = "b";
      rx.value = "c";
      Assert.Equal(new[] { "b", "c" }, values);
      // Neither emits on subscribe; repeating "b" emits nothing, and changes pairs each new value
      // with the one before.
      Assert.Equal(new[] { "a>b", "b>c" }, pairs);
    }

    // As ObstacleSpawner computes its speed: speed * multiplier, 0 while stopped.
    [Fact]
    public void zipFollowsEitherSideAndMapEmitsOnlyChangedResults() {
      var speed = RxRef.a(2f);
      var mult = RxRef.a(1f);
      var stop = RxRef.a(false);
      // speed * multiplier, then replaced by 0 while stop is true, the same shape as the spawner's
      // calculated speed.
      var calc = speed.zip(mult).map(t => t._1 * t._2).zip(stop).map(t => t._2 ? 0f : t._1);
      var seen = new List<float>();
      calc.subscribe(seen.Add);
      speed.value = 4;
      mult.value = 0.5f;
      speed.value = 2;
      mult.value = 1;
      stop.value = true;
      speed.value = 10; // stopped: still 0, no emission
      // Traced: 2*1 = 2 on subscribe, 4*1 = 4, 4*0.5 = 2, 2*0.5 = 1, 2*1 = 2, stop gives 0, and
      // 10*1 under stop is still 0, so nothing is emitted.
      Assert.Equal(new[] { 2f, 4f, 2f, 1f, 2f, 0f }, seen);
      Assert.Equal(0f, calc.value);
      stop.value = false;
      // Releasing stop brings back 10 * 1.
      Assert.Equal(10f, calc.value);

      // Observables: nothing until both sides have emitted, then the latest pair on each.
      var a = new Subject<int>();
      var b = new Subject<string>();
      var pairs = new List<string>();
      a.zip(b).subscribe(t => pairs.Add($"{t._1}{t._2}"));
      a.push(1);
      a.push(2);
      b.push("x");
      a.push(3);
      // 1 and 2 arrive before b has a value and emit nothing; "x" pairs with the latest a (2),
      // then 3 pairs with "x".
      Assert.Equal(new[] { "2x", "3x" }, pairs);
    }

    [Fact]
    public void futureRunsCallbacksOnCompletionOrAtOnceAndCompletesOnce() {
      // The promise comes out through the out parameter; the future stays empty until it is
      // completed.
      var f = Future<int>.async(out var promise);
      var seen = new List<string>();
      f.onComplete(a => seen.Add($"before {a}"));
      var mapped = f.map(a => a * 10);
      Assert.True(f.value.isEmpty);
      Assert.Empty(seen);
      promise.complete(5);
      // Registered after completion, this callback runs at once with 5.
      f.onComplete(a => seen.Add($"after {a}"));
      Assert.Equal(new[] { "before 5", "after 5" }, seen);
      Assert.Equal(F.some(50), mapped.value);
      // A second completion throws and the stored value stays 5.
      Assert.Throws<InvalidOperationException>(() => promise.complete(6));
      Assert.Equal(F.some(5), f.value);
    }

    // GUIDE job 18: Tpl as src/System/Tpl.cs writes it.
    [Fact]
    public void tplEqualityComparisonAndBuilders() {
      var one = new Tpl<int>(1);
      var two = new Tpl<int>(2);
      Assert.True(one == new Tpl<int>(1));
      Assert.True(one != two);
      Assert.True(one.Equals((object) new Tpl<int>(1)));
      Assert.False(one.Equals((object) 1));
      Assert.Equal(one.GetHashCode(), new Tpl<int>(1).GetHashCode());
      Assert.True(one < two && two > one && one <= new Tpl<int>(1) && two >= one);
      Assert.False(one > two || two <= one);
      // Plain objects cannot be ordered, so comparing tuples of them throws ArgumentException.
      Assert.Throws<ArgumentException>(() => new Tpl<object>(new object()).CompareTo(new Tpl<object>(new object())));
      // ua passes the tuple's element to the function and returns its result, 1 + 10.
      Assert.Equal(11, one.ua(a => a + 10));
      var got = 0;
      one.ua(a => { got = a; });
      Assert.Equal(1, got);
      Assert.Equal(new Tpl<int, string>(1, "x"), one.add("x"));
      // add appends the new element after the existing one, unshift puts it first.
      Assert.Equal(new Tpl<string, int>("x", 1), one.unshift("x"));
      Assert.True(new Tpl<int, string>(1, "x") == F.t(1, "x"));
      Assert.True(F.t(1, "x") != F.t(1, "y"));
      Assert.Equal(F.t(1, "x").GetHashCode(), F.t(1, "x").GetHashCode());
    }

    // Properties index the list by position; from Water on, position and layer number differ.
    [Fact]
    public void srLayersMapNamesToLayerNumbersAndAreReadOnly() {
      Assert.Equal(("Default", 0), (SRLayers.Default.name, SRLayers.Default.index));
      Assert.Equal(("Ignore Raycast", 2), (SRLayers.Ignore_Raycast.name, SRLayers.Ignore_Raycast.index));
      Assert.Equal(("Water", 4), (SRLayers.Water.name, SRLayers.Water.index));
      Assert.Equal(("GUI", 8), (SRLayers.GUI.name, SRLayers.GUI.index));
      Assert.Equal(("Coin", 13), (SRLayers.Coin.name, SRLayers.Coin.index));
      Assert.Equal(11, SRLayers.All.Count);
      // All lists the layers by position, so index 9 is CoinMagnet.
      Assert.Same(SRLayers.CoinMagnet, SRLayers.All[9]);
      // The list is read-only: writing to it throws NotSupportedException.
      Assert.Throws<NotSupportedException>(() => SRLayers.All[0] = SRLayers.Coin);
    }

    [Fact]
    public void nextFloatScalesTheUnitDrawIntoItsBoundsAndRoundToIntRoundsHalvesToEven() {
      // Same seed: r1 and r2 each take one draw per call and stay in step.
      Random r1 = new Random(7), r2 = new Random(7);
      for (var i = 0; i < 100; i++) {
        // nextFloat(2, 6) is 2 + draw * 4; nextFloat(3) is draw * 3.
        Assert.Equal((float) (2 + r2.NextDouble() * 4), r1.nextFloat(2, 6));
        Assert.Equal((float) (r2.NextDouble() * 3), r1.nextFloat(3));
      }
      // Halves round to the even neighbour: 2.5 gives 2, 3.5 gives 4, -2.5 gives -2.
      Assert.Equal(new[] { 2, 4, -2, 3, 2 }, new[] { 2.5f.roundToInt(), 3.5f.roundToInt(), (-2.5f).roundToInt(), 2.6f.roundToInt(), 2.4f.roundToInt() });
    }

    /// <summary>
    /// Lets each test decide when, and on which thread, the success or error callback is called.
    /// </summary>
    class Exec : OtherThreadExecutor<int> {
      readonly Act<Act<int>, Act<Exception>> run;
      public Exec(Act<Act<int>, Act<Exception>> run) { this.run = run; }
      public void execute(Act<int> onSuccess, Act<Exception> onError) => run(onSuccess, onError);
    }

    [Fact]
    public void syncOtherThreadOpWaitsForTheOtherThreadRethrowsItsErrorAndGivesUpAfterTheTimeout() {
      // Success arrives after 50 ms on another thread, and execute waits for it.
      var ok = new SyncOtherThreadOp<int>(new Exec((s, e) => Task.Run(() => { Thread.Sleep(50); s(42); })));
      Assert.Equal(42, ok.execute());
      var boom = new InvalidOperationException("boom");
      var failing = new SyncOtherThreadOp<int>(new Exec((s, e) => Task.Run(() => { Thread.Sleep(50); e(boom); })));
      // The other thread's exception is rethrown as the same instance.
      Assert.Same(boom, Assert.Throws<InvalidOperationException>(() => failing.execute()));
      var silent = new SyncOtherThreadOp<int>(new Exec((s, e) => { }), timeoutMs: 50);
      // No callback within the 50 ms timeout returns default(int), 0.
      Assert.Equal(0, silent.execute());

      // Each call of one op stands alone: an earlier error, result or late answer is not its own.
      Act<int> late = null;
      var calls = new Queue<Act<Act<int>, Act<Exception>>>(new Act<Act<int>, Act<Exception>>[] {
        (s, e) => e(boom), (s, e) => s(7), (s, e) => late = s, (s, e) => new Thread(() => { Thread.Sleep(30); s(8); }).Start()
      });
      // Each execute dequeues the next behaviour, in the order listed.
      var reused = new SyncOtherThreadOp<int>(new Exec((s, e) => calls.Dequeue()(s, e)), timeoutMs: 300);
      Assert.Throws<InvalidOperationException>(() => reused.execute());
      Assert.Equal(7, reused.execute());
      Assert.Equal(0, reused.execute()); // times out, then answers
      // Answers the call that already timed out; the next call must not return this 5.
      late(5);
      // The fourth call's answer, 8, comes from a new thread after 30 ms, well inside the 300 ms
      // timeout.
      Assert.Equal(8, reused.execute());
    }

    [Fact]
    public void appGradeCfgDefaultsToOnlyStaticAndBothAllowsEachKind() {
      // A default config has the OnlyStatic mode and a null appId.
      Assert.Equal(AppGradeCfg.InterstitialsMode.OnlyStatic, default(AppGradeCfg).interstitialsMode);
      Assert.Null(default(AppGradeCfg).appId);
      Assert.True(AppGradeCfg.InterstitialsMode.OnlyStatic.allowStatic());
      Assert.False(AppGradeCfg.InterstitialsMode.OnlyStatic.allowVideo());
      Assert.False(AppGradeCfg.InterstitialsMode.OnlyVideo.allowStatic());
      Assert.True(AppGradeCfg.InterstitialsMode.OnlyVideo.allowVideo());
      Assert.True(AppGradeCfg.InterstitialsMode.Both.allowStatic());
      Assert.True(AppGradeCfg.InterstitialsMode.Both.allowVideo());
    }

    [Fact]
    public void lorvarelSkuEqualsOnlyWithTheSameSkuAndPrice() {
      var a = new LORVARELSku("coins", "0.99");
      Assert.True(a == new LORVARELSku("coins", "0.99"));
      Assert.True(a.Equals((object) new LORVARELSku("coins", "0.99")));
      Assert.Equal(a.GetHashCode(), new LORVARELSku("coins", "0.99").GetHashCode());
      Assert.True(a != new LORVARELSku("coins", "1.99"));
      Assert.True(a != new LORVARELSku("gems", "0.99"));
      Assert.False(a.Equals((object) "coins"));
      // A default SKU equals one built from two nulls, and hashes the same.
      Assert.True(default(LORVARELSku) == new LORVARELSku(null, null));
      Assert.Equal(default(LORVARELSku).GetHashCode(), new LORVARELSku(null, null).GetHashCode());
    }

    // TLPIAB.purchased and SKUWithPurchase: only the PURCHASED state counts as bought.
    [Fact]
    public void onlyPurchasedStatePasses() {
      // Wraps a purchase of the given state in some.
      Option<LORVARELPurchase> p(LORVARELPurchase.State s) => F.some(new LORVARELPurchase("sku", s, "{}"));
      var sku = new LORVARELSku("sku", "1");
      foreach (var s in new[] { PURCHASED, CANCELLED, REFUNDED }) {
        // Only PURCHASED yields a defined result from purchased, and only PURCHASED makes
        // isPurchased true.
        Assert.Equal(s == PURCHASED, Future.successful(p(s)).purchased().value.get.isDefined);
        Assert.Equal(s == PURCHASED, new SKUWithPurchase(sku, p(s)).isPurchased);
      }
      Assert.True(Future.successful(F.none<LORVARELPurchase>()).purchased().value.get.isEmpty);
      Assert.False(new SKUWithPurchase(sku, F.none<LORVARELPurchase>()).isPurchased);
      // purchased on a future not yet completed stays empty until the promise completes it.
      var pending = Future<Option<LORVARELPurchase>>.async(out var promise).purchased();
      Assert.True(pending.value.isEmpty);
      promise.complete(p(PURCHASED));
      Assert.Equal(PURCHASED, pending.value.get.get.state);
    }
  }
}
