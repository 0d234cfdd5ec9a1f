using System;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.Forwarders {
  /// <summary>Raises <see cref="enter"/> with each collider entering this object's 2D trigger.</summary>
  public class TriggerEnter2DForwarder : MonoBehaviour {
    public event Act<Collider2D> enter;

    void OnTriggerEnter2D(Collider2D other) => enter?.Invoke(other);
  }
}
