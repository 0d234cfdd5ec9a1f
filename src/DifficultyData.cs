/*
 * Serializable difficulty description; unlocked is runtime-only state, excluded from
 * serialization, starting false.
 */
using System;
using Assets.Code.UI;
using com.beltelor.LORVARELLib.Reactive;

[Serializable]
public class DifficultyData {
  public string name;
  public int id;
  public string unlockDescription;
  public GraphicStyle textStyle;
  [NonSerialized] public RxRef<bool> unlocked = new RxRef<bool>(false);
}
