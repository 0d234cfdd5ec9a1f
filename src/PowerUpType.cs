/// <summary>
/// What a picked-up power-up does; CollectableManager applies it.
/// </summary>
public enum PowerUpType {
  INVULNERABILITY, SHIELD, SLOWMOTION, INVULNERABILITY_BLINKING, COIN_MAGNET, CAMERA_FLIP
}
