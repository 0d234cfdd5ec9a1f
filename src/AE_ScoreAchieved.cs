/*
 * Analytics event pairing a difficulty with the score reached on it; Google Analytics gets the
 * difficulty as the second argument and the score as score, and Firebase gets both as separate
 * parameters.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

public class AE_ScoreAchieved: IConvertableToGA, IFirebaseEvent {
  public readonly string difficulty;
  public readonly int score;

  public string eventName => "score_achieved";

  public AE_ScoreAchieved(string difficulty, int score) {
    this.difficulty = difficulty;
    this.score = score;
  }

  public GAEvent toGA() =>
    new GAEvent(eventName, difficulty, score: score);

  /// <summary>
  /// The string goes through the firebaseParam extension and the int through FirebaseEvent.param,
  /// giving a map with exactly two entries.
  /// </summary>
  public System.Collections.Generic.IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
    FirebaseEvent.createEmptyParams()
      .addAnd("difficulty", difficulty.firebaseParam())
      .addAnd("score", FirebaseEvent.param(score));
}
