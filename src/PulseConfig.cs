/*
 * Serializable group of pulse colour, easing, timing and best-score label settings.
 */
using System;
using UnityEngine;

[Serializable]
public class PulseConfig {

  public Color32 shareColor;
  public GoEaseType easeType;
  public float startDelay, duration;
  public string nonHighscoreBestLabel, highscoreBestLabel;
}
