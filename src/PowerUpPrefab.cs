/*
 * Extends collectable data with per-difficulty power-up settings; dataForDifficulty turns them
 * into an immutable duration and type pair for the chosen difficulty.
 */
using System;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

public class PowerUpPrefab : CollectableData {
  public PowerUpData data;

  [Serializable]
  public struct PowerUpData {
    public float durationForEasy;
    public float durationForMedium;
    public float durationForHard;
    public PowerUpType type;

    /// <summary>
    /// Picks the duration field matching the difficulty, so Hard gives durationForHard, and pairs
    /// it with type; any other value goes to F.throws with an ArgumentException naming it.
    /// </summary>
    public PowerUpRuntimeData dataForDifficulty(Difficulty difficulty) {
      float duration;
      switch (difficulty) {
        case Difficulty.Easy:
          duration = durationForEasy;
          break;
        case Difficulty.Medium:
          duration = durationForMedium;
          break;
        case Difficulty.Hard:
          duration = durationForHard;
          break;
        default:
          duration = F.throws<float>(new ArgumentException($"Unknown difficulty: {difficulty}"));
          break;
      }
      return new PowerUpRuntimeData(duration, type);
    }
  }

  public struct PowerUpRuntimeData {
    public readonly float duration;
    public readonly PowerUpType type;

    public PowerUpRuntimeData(float duration, PowerUpType type) {
      this.duration = duration;
      this.type = type;
    }

    /// <summary>
    /// Fixed preset of a two-second blinking invulnerability, built without any difficulty lookup.
    /// </summary>
    public static readonly PowerUpRuntimeData invulnerabilityBlinking =
      new PowerUpRuntimeData(2f, PowerUpType.INVULNERABILITY_BLINKING);
  }

  public string description;
}
