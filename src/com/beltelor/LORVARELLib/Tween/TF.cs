using System;

namespace com.beltelor.LORVARELLib.Tween {
  /// <summary>
  /// Exposes a getter/setter pair as the property `value`, so GoKit can tween any value
  /// (configs name the property "value").
  /// </summary>
  public class TweenFacade<A> {
    readonly Fn<A> getter;
    readonly Act<A> setter;

    public TweenFacade(Fn<A> getter, Act<A> setter) {
      this.getter = getter;
      this.setter = setter;
    }

    public A value { get => getter(); set => setter(value); }
  }

  public static class TF {
    public static TweenFacade<A> a<A>(Fn<A> getter, Act<A> setter) => new TweenFacade<A>(getter, setter);
  }

  /// <summary>A tween target with the GoKit config that animates it.</summary>
  public class TweenCfg<A> {
    public readonly TweenFacade<A> facade;
    public readonly GoTweenConfig config;

    public TweenCfg(TweenFacade<A> facade, GoTweenConfig config) {
      this.facade = facade;
      this.config = config;
    }
  }

  public static class TweenCfg {
    public static TweenCfg<A> a<A>(TweenFacade<A> facade, GoTweenConfig config) =>
      new TweenCfg<A>(facade, config);
  }
}
