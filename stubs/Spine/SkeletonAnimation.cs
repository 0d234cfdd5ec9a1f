// Stand-in for the Spine runtime (Spine.Unity.SkeletonAnimation): keeps the name of the animation on
// track 0; nothing is drawn. Declaring Spine.Unity also makes `using Spine;` valid.
using UnityEngine;

namespace Spine.Unity {
  public class SkeletonAnimation : MonoBehaviour {
    [SerializeField] string _animationName;

    // Switches the animation on track 0.
    public string AnimationName { set => _animationName = value; }
  }
}
