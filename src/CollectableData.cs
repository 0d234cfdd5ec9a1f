/*
 * Component holding the sprite and pickup sound of a collectable; Collectable.init copies the
 * sprite.
 */
using UnityEngine;

public class CollectableData : MonoBehaviour {
	public Sprite sprite;
	public AudioClip pickupSound;
}
