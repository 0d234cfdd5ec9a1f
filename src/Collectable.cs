/*
 * Ties a pickup to its data: init stores the data and callback and sets the sprite, and a
 * player-layer trigger later reports that data and hides the object.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

public class Collectable : MonoBehaviour, IMB_OnTriggerEnter2D {
  public Transform top;
  [SerializeField] private SpriteRenderer spriteRenderer;
  private Act<CollectableData> _callback;
  public CollectableData _collectable { get; private set; }

  public virtual void init(CollectableData collectable, Act<CollectableData> callback) {
    this._collectable = collectable;
    _callback = callback;

    spriteRenderer.sprite = collectable.sprite;
  }

  public virtual void OnTriggerEnter2D(Collider2D collision) {
    if (collision.gameObject.layer == (int)SRLayers.Player.index) {
      // Runs before deactivation, and relies on init having set the callback and data first.
      _callback(_collectable);
      gameObject.SetActive(false);
    }
  }

  public virtual void moveVerticallyBy(float distance) {
    transform.Translate(0, distance, 0);
  }
}
