using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  /// <summary>
  /// One look for UI graphics (texts, images): their colour.
  /// </summary>
  [Serializable]
  public class GraphicStyle {
    public Color color = Color.white;

    public void applyStyle(Graphic graphic) { graphic.color = color; }

    public void applyStyle(List<Graphic> graphics) {
      foreach (var g in graphics) applyStyle(g);
    }
  }
}
