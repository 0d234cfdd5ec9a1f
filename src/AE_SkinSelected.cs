/*
 * Analytics event recording which skin was picked and how many skins are unlocked, reported to
 * Google Analytics as label and score and to Firebase as two parameters.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

public class AE_SkinSelected: IConvertableToGA, IFirebaseEvent {
  public readonly string skin;
  /// <summary>
  /// Sent to Firebase under the key "unlocked_skin_count" rather than the field name.
  /// </summary>
  public readonly int unlockedCount;

  public string eventName => "skin_selected";
  
  public AE_SkinSelected(string skin, int unlockedCount) {
    this.skin = skin;
    this.unlockedCount = unlockedCount;
  }

  public GAEvent toGA() =>
    new GAEvent(eventName, skin, score: unlockedCount);

  public System.Collections.Generic.IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
    FirebaseEvent.createEmptyParams()
      .addAnd("skin", skin.firebaseParam())
      .addAnd("unlocked_skin_count", FirebaseEvent.param(unlockedCount));
}
