using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics {
  public interface IFirebaseEvent {
    string eventName { get; }
    IDictionary<string, OneOf<string, long, double>> firebaseParams();
  }

  public static class FirebaseEvent {
    /// <summary>Firebase keeps at most this many characters of a string parameter value.</summary>
    public const int MAX_PARAM_VALUE_LENGTH = 100;

    /// <summary>The side a too long string value is cut from.</summary>
    public enum Trim { Left, Right }

    public static IDictionary<string, OneOf<string, long, double>> createEmptyParams() =>
      new Dictionary<string, OneOf<string, long, double>>();

    public static OneOf<string, long, double> param(int v) => (long) v;

    /// <summary>
    /// The string as a parameter value, cut to <see cref="MAX_PARAM_VALUE_LENGTH"/> characters:
    /// Right drops the end, Left drops the start.
    /// </summary>
    public static OneOf<string, long, double> firebaseParam(this string s, Trim trim = Trim.Right) =>
      s.Length <= MAX_PARAM_VALUE_LENGTH ? s
      : trim == Trim.Right ? s.Substring(0, MAX_PARAM_VALUE_LENGTH)
      : s.Substring(s.Length - MAX_PARAM_VALUE_LENGTH);
  }

  /// <summary>A user id Firebase accepts: 1 to 256 characters.</summary>
  public struct FirebaseUserId {
    public const int MAX_LENGTH = 256;
    public readonly string id;

    FirebaseUserId(string id) { this.id = id; }

    public static Either<string, FirebaseUserId> create(string id) =>
      string.IsNullOrEmpty(id) ? F.left<string, FirebaseUserId>("user id is empty")
      : id.Length > MAX_LENGTH
        ? F.left<string, FirebaseUserId>($"user id is {id.Length} characters long, max is {MAX_LENGTH}")
      : F.right<string, FirebaseUserId>(new FirebaseUserId(id));

    public override string ToString() => id;
  }

  public interface IFirebaseAnalytics {
    void setUserId(FirebaseUserId id);
    void setSessionTimeoutDuration(Duration duration);
    void logEvent(IFirebaseEvent data);
  }

  public class FirebaseAnalyticsNoOp : IFirebaseAnalytics {
    public void setUserId(FirebaseUserId id) { }
    public void setSessionTimeoutDuration(Duration duration) { }
    public void logEvent(IFirebaseEvent data) { }
  }

  /// <summary>
  /// The Firebase SDK runs only on Android; here every call is logged instead and the last
  /// <see cref="KEEP_EVENTS"/> events are kept in <see cref="events"/>.
  /// </summary>
  public class FirebaseAnalytics : IFirebaseAnalytics {
    public const int KEEP_EVENTS = 100;
    public static readonly IFirebaseAnalytics instance = new FirebaseAnalytics();

    /// <summary>Logged events, oldest first: name and parameters.</summary>
    public static readonly List<Tpl<string, IDictionary<string, OneOf<string, long, double>>>> events =
      new List<Tpl<string, IDictionary<string, OneOf<string, long, double>>>>();

    FirebaseAnalytics() { }

    public void setUserId(FirebaseUserId id) => Log.info($"Firebase: user id = {id}");

    public void setSessionTimeoutDuration(Duration duration) =>
      Log.info($"Firebase: session timeout = {duration}");

    public void logEvent(IFirebaseEvent data) {
      var ps = data.firebaseParams();
      events.Add(F.t(data.eventName, ps));
      if (events.Count > KEEP_EVENTS) events.RemoveAt(0);
      Log.info($"Firebase event: {data.eventName}({string.Join(", ", ps.Select(kv => $"{kv.Key}={kv.Value}"))})");
    }
  }
}
