/*
 * Spins the object each frame by rotation scaled by frame time. reset restores the local rotation
 * captured in Start.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  public class RotateAnimation : MonoBehaviour {
    public Vector3 rotation;
    public Space space = Space.Self;

    Quaternion initial;

    void Start() {
      initial = transform.localRotation;
    }

    void Update() {
      transform.Rotate(rotation * Time.deltaTime, space);
    }

    public void reset() {
      transform.localRotation = initial;
    }
  }
}
