using System;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>Runs work elsewhere and reports back through exactly one of the two callbacks.</summary>
  public interface OtherThreadExecutor<A> {
    void execute(Act<A> onSuccess, Act<Exception> onError);
  }
}
