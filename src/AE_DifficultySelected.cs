/*
 * Analytics event recording a chosen difficulty, built once and convertible both to a Google
 * Analytics event and to a Firebase parameter map under the same event name.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

public class AE_DifficultySelected: IConvertableToGA, IFirebaseEvent {
  public readonly string difficulty;
  
  public string eventName => "difficulty_selected";
  
  public AE_DifficultySelected(string difficulty) {
    this.difficulty = difficulty;
  }

  public GAEvent toGA() =>
    new GAEvent(eventName, difficulty);

  /// <summary>
  /// The Firebase map holds one entry, "difficulty", converted without the Trim argument that the
  /// link event passes.
  /// </summary>
  public System.Collections.Generic.IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
    FirebaseEvent.createEmptyParams()
      .addAnd("difficulty", difficulty.firebaseParam());
}
