/*
 * Analytics event recording the URL of a clicked link, sent to Google Analytics as the event's
 * second argument and to Firebase as a "url" parameter.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

public class AE_LinkClicked: IConvertableToGA, IFirebaseEvent {
  public readonly string url;

  public string eventName => "link_clicked";

  public AE_LinkClicked(string url) {
    this.url = url;
  }

  public GAEvent toGA() =>
    new GAEvent(eventName, url);

  /// <summary>
  /// Only this event passes FirebaseEvent.Trim.Left when converting its string; the other string
  /// parameters use the call without a trim argument.
  /// </summary>
  public System.Collections.Generic.IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
    FirebaseEvent.createEmptyParams()
      .addAnd("url", url.firebaseParam(FirebaseEvent.Trim.Left));
}
