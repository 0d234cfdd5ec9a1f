using com.beltelor.GoogleAnalytics;
using com.beltelor.TLPGame.Analytics;
using com.beltelor.TLPLib.Android.Bindings.Firebase.Analytics;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Functional;

/// <summary>
/// Difficulty choice event, sending the difficulty string to both GA and Firebase.
/// </summary>
public class AE_DifficultySelected: IConvertableToGA, IFirebaseEvent {
  public readonly string difficulty;
  
  public string eventName => "difficulty_selected";
  
  public AE_DifficultySelected(string difficulty) {
    this.difficulty = difficulty;
  }

  public GAEvent toGA() =>
    new GAEvent(eventName, difficulty);

  public System.Collections.Generic.IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
    FirebaseEvent.createEmptyParams()
      .addAnd("difficulty", difficulty.firebaseParam());
}
