// Stand-in for the Spine runtime (Spine.Unity.SkeletonAnimation): the animation name on track 0 and
// how long it has been playing; nothing is drawn. Declaring Spine.Unity also makes `using Spine;` valid.
using UnityEngine;

namespace Spine.Unity {
  public class SkeletonAnimation : MonoBehaviour {
    [SerializeField] string _animationName;
    // Stand-in: seconds the current animation has been playing.
    public float trackTime { get; private set; }

    // Switches the animation on track 0; setting the current name again does not restart it.
    public string AnimationName {
      get => _animationName;
      set {
        if (value == _animationName) return;
        _animationName = value;
        trackTime = 0;
      }
    }

    void Update() { trackTime += Time.deltaTime; }
  }
}
