/*
 * Holds references to one skin half's animation, glow sprite and trail.
 */
using Spine.Unity;
using UnityEngine;

public class SkinPart : MonoBehaviour {
  public SkeletonAnimation anim;
  public SpriteRenderer glow;
  public ParticleSystem trail;
}
