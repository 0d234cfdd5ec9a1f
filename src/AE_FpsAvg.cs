/*
 * Analytics event reporting an average frame rate, sent to Google Analytics as the score argument
 * and to Firebase as an integer "fps" parameter.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

public class AE_FpsAvg: IConvertableToGA, IFirebaseEvent {
  /// <summary>
  /// Unlike the other event fields this one is writable, and both conversions read its current
  /// value.
  /// </summary>
  public int fps;

  public string eventName => "fps_avg";

  public AE_FpsAvg(int fps) {
    this.fps = fps;
  }

  public GAEvent toGA() =>
    new GAEvent(eventName, score: fps);

  public System.Collections.Generic.IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
    FirebaseEvent.createEmptyParams()
      .addAnd("fps", FirebaseEvent.param(fps));
}
