using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the frame rate in a text while enabled.
/// </summary>
public class HUDFPS : MonoBehaviour {
  public Text text;

  public void Update() { text.text = $"{1f / Time.unscaledDeltaTime:0} FPS"; }

  public void OnDisable() { text.text = ""; }
}
