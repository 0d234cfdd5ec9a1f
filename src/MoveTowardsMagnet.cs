/*
 * Each fixed step, pulls the player's two rigidbodies toward magnet points chosen from the left
 * and right controls. It then keeps the two parts ordered on x, with zero local y and no rotation.
 * From their positions and velocities it sets reactive values: closeness, each side's move
 * direction and each side's screen part. `init` subscribes to those values to switch skin
 * animations, flip skin scale, start and stop grind particles and ease the grind sound volume.
 * `init` reads `player`, so `Start` must have run first. Calling `init` again clears the earlier
 * subscriptions and destroys the old binding's object first.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Iter;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

public class MoveTowardsMagnet : MonoBehaviour, com.beltelor.LORVARELLib.Components.Interfaces.IMB_FixedUpdate {
    [NonSerialized] public PlayerSkinBinding binding;
	public Rigidbody2D leftRigid;
	public Rigidbody2D rightRigid;
	public SkinInitializer initializer;

	public Transform centerMagnet, leftMagnet, rightMagnet;

    public IRxVal<bool> close { get { return _close; } }
    public IRxVal<int> leftMoveDirection { get { return _leftMoveDirection; } }
    public IRxVal<int> rightMoveDirection { get { return _rightMoveDirection; } }
    public IRxVal<int> leftScreenPart { get { return _leftScreenPart; } }
    public IRxVal<int> rightScreenPart { get { return _rightScreenPart; } }

    public PositionPlayerSeparator separator;

	public float power;
    private float closenessThreshold;
    float? maxGrindVolume;

    private readonly List<ISubscription> subscriptions = new List<ISubscription>();
    readonly IRxRef<bool> _close = RxRef.a(true);
    readonly IRxRef<int> _leftMoveDirection = RxRef.a(0);
    readonly IRxRef<int> _rightMoveDirection = RxRef.a(0);
    readonly IRxRef<int> _leftScreenPart = RxRef.a(0);
    readonly IRxRef<int> _rightScreenPart = RxRef.a(0);
    
    PlayerState player;
    
    const string ANIM_SMASHED = "suspaustas";
    const string ANIM_REGULAR = "animation";

    public void Start() {
        player = GetComponent<PlayerState>();
    }

	public void init(PlayerSkinBinding binding) {
		clearSubscriptions();
		if (this.binding != null) Destroy(this.binding.gameObject);
		this.binding = binding;
		initializer.init(binding);
		separator.init(leftRigid.transform, rightRigid.transform);

		binding.leftPart.anim.AnimationName = ANIM_REGULAR;
		binding.rightPart.anim.AnimationName = ANIM_REGULAR;

        // The threshold is the gap between the parts at init plus 0.1, so with parts at -0.3 and
        // 0.3 it is 0.7, and `close` stays true until they spread wider than that.
        closenessThreshold = rightRigid.transform.position.x - leftRigid.transform.position.x + 0.1f;

	    subscriptions.Add(_close.subscribe(v => changeAnimations()));
        subscriptions.Add(_leftMoveDirection.subscribe(v => changeAnimations()));
        subscriptions.Add(_rightMoveDirection.subscribe(v => changeAnimations()));
        subscriptions.Add(_leftScreenPart.subscribe(v => changeAnimations()));
        subscriptions.Add(_rightScreenPart.subscribe(v => changeAnimations()));

	    List<ParticleSystem> leftLongParticleSystems =
	        initializer.leftSkin.GetComponentsInChildren<ParticleSystem>().iter().filter(a => a.gameObject.CompareTag("Grind")).toList();
	    List<ParticleSystem> rightLongParticleSystems =
	        initializer.rightSkin.GetComponentsInChildren<ParticleSystem>().iter().filter(a => a.gameObject.CompareTag("Grind")).toList();

	    // The tuple is ((move direction, screen part), dead), so a side grinds only while alive,
	    // not moving horizontally and sitting in its expected screen part: -1 for left, 1 for
	    // right.
	    Fn<int, Fn<Tpl<Tpl<int, int>, bool>, bool>> grindCondition = (expectedPart => 
	            (Fn<Tpl<Tpl<int, int>, bool>, bool>) (t => !t._2 && t._1._1 == 0 && t._1._2 == expectedPart)
	    );
	    Fn<List<ParticleSystem>, Act<bool>> grindPlaySound =
	        systems => isGrinding => {
                if (isGrinding)
		            systems.iter().each(a => a.Play());
	            else
		            systems.iter().each(a => a.Stop());
	        };
	    var leftGrind = _leftMoveDirection.zip(_leftScreenPart).zip(player._dead).changedValues()
	        .map(grindCondition(-1));
        var rightGrind = _rightMoveDirection.zip(_rightScreenPart).zip(player._dead).changedValues()
	        .map(grindCondition(1));
	    subscriptions.Add(leftGrind.subscribe(grindPlaySound(leftLongParticleSystems)));
        subscriptions.Add(rightGrind.subscribe(grindPlaySound(rightLongParticleSystems)));

        // Grind sound
        player.grindSound.Play();
	    // Read once: a later init finds the volume eased toward zero.
	    var grindMaxVolume = maxGrindVolume ??= player.grindSound.volume;
        player.grindSound.volume = 0;
        var grinding = false;
        // One shared flag is true while either side grinds, and the per-frame volume easing reads
        // it.
        subscriptions.Add(leftGrind.zip(rightGrind).subscribe(t => grinding = t._1 || t._2));
	    // Eases volume toward the target each frame; with a factor of 15 at 60 fps about a quarter
	    // of the remaining gap closes per frame. Returning true keeps the callback running, until a
	    // later init replaces the binding.
	    ASync.EveryFrame(() => {
	        if (this.binding != binding) return false;
	        var volume = 0f;
	        if (grinding) volume = grindMaxVolume;
	        player.grindSound.volume = Mathf.Lerp(player.grindSound.volume, volume, Time.deltaTime * 15f);
	        return true;
	    });
	}

	public void FixedUpdate() {
		var left = Code.Controls.left;
		var right = Code.Controls.right;
		// With no control held, both parts pull to the center. With both held, each part pulls to
		// its own side's magnet. With one held, both parts pull to that side's magnet.
		if (!(left || right)) {
			moveTowards(leftRigid, centerMagnet.position);
			moveTowards(rightRigid, centerMagnet.position);
		}
		else if (left && right) {
			moveTowards(leftRigid, leftMagnet.position);
			moveTowards(rightRigid, rightMagnet.position);
		}
		else if (left) {
			moveTowards(leftRigid, leftMagnet.position);
			moveTowards(rightRigid, leftMagnet.position);
		}
		else if (right) {
			moveTowards(leftRigid, rightMagnet.position);
			moveTowards(rightRigid, rightMagnet.position);
		}

		// Swaps x positions if the parts crossed, keeping left at or before right. The closeness
		// test in `setAnimations` depends on this, since a negative gap would always count as
		// close.
		if (leftRigid.transform.position.x > rightRigid.transform.position.x) {
			var tmp = leftRigid.transform.position.x;
		    leftRigid.transform.position = leftRigid.transform.position.with3(x: F.some(rightRigid.transform.position.x));
		    rightRigid.transform.position = rightRigid.transform.position.with3(x: F.some(tmp));
		}

		resetY(leftRigid.transform);
		resetY(rightRigid.transform);
		
        leftRigid.transform.rotation = Quaternion.identity;
        rightRigid.transform.rotation = Quaternion.identity;

	    setAnimations();
	}

	static void resetY(Transform t) {
		t.localPosition = t.localPosition.with3(y: F.some(0f));
	}

    /// <summary>
    /// The force grows with distance, like a spring: a magnet 2 units to the right with `power` 5
    /// adds a force of (10, 0).
    /// </summary>
    private void moveTowards(Rigidbody2D player, Vector3 magnet) {
        var direction = magnet - player.transform.position;
        player.AddForce(direction * power);
    }

    private void setAnimations() {
        _close.value = rightRigid.transform.position.x - leftRigid.transform.position.x <= closenessThreshold;
        // emulating binding dictionaries
        Fn<float, int> directionToAnim = v => v > 0.2f ? 1 : (v < -0.2f ? -1 : 0);
        _leftMoveDirection.value = directionToAnim(leftRigid.velocity.x);
        _rightMoveDirection.value = directionToAnim(rightRigid.velocity.x);
        
        // World x within 0.5 of zero counts as the middle (0), so -0.7 gives -1 and 0.6 gives 1.
        Fn<float, int> screenAnimCorrection = x => Math.Abs(x) < 0.5f ? 0 : (x < 0 ? -1 : 1);
        _leftScreenPart.value = screenAnimCorrection(leftRigid.transform.position.x);
        _rightScreenPart.value = screenAnimCorrection(rightRigid.transform.position.x);
    }

    private void changeAnimations() {
        // When the parts are close against one side, the part on that side plays the smashed
        // animation. For example, close with the left screen part at -1 gives a smashed left part
        // and a regular right part. In this branch the scale is left unchanged.
        if (_close.value && _leftScreenPart.value != 0) {
            if (_leftScreenPart.value == -1) {
                binding.leftPart.anim.AnimationName = ANIM_SMASHED;
                binding.rightPart.anim.AnimationName = ANIM_REGULAR;
            } else {
                binding.leftPart.anim.AnimationName = ANIM_REGULAR;
                binding.rightPart.anim.AnimationName = ANIM_SMASHED;
            }
        } else {
            binding.leftPart.anim.AnimationName = ANIM_REGULAR;
            binding.rightPart.anim.AnimationName = ANIM_REGULAR;
            // The left skin is mirrored while moving left or in the left screen part, and the
            // right skin is mirrored while moving right or in the right screen part.
            binding.leftPart.transform.localScale = skinScale(_leftMoveDirection.value < 0 || _leftScreenPart.value == -1, binding.leftPart.transform.localScale);
            binding.rightPart.transform.localScale = skinScale(_rightMoveDirection.value > 0 || _rightScreenPart.value == 1, binding.rightPart.transform.localScale);
        }
    }

    /// <summary>
    /// Only the sign of x changes, from the flag. The magnitude is kept, so repeated calls never
    /// grow or shrink the skin.
    /// </summary>
    Vector3 skinScale(bool inverted, Vector3 scale) {
        if (inverted) return new Vector3 (Mathf.Abs(scale.x) * -1, scale.y, scale.z);
        return new Vector3 (Mathf.Abs(scale.x), scale.y, scale.z);
    }


	/// <summary>
	/// Unsubscribes everything and empties the list. The per-frame volume callback isn't in this
	/// list; it stops itself once the binding changes.
	/// </summary>
	public void clearSubscriptions(){
        foreach (var subscription in subscriptions)
        {
            subscription.unsubscribe();
        }
	    subscriptions.Clear();
	}
}
