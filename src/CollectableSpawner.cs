/*
 * Keeps collectables of one type in a pool, plus a list of the ones currently on screen, and
 * scrolls that list down on each update. Any collectable whose top falls below the camera's lower
 * edge goes back to the pool. `init` stores the callback, the player side transforms and the
 * shared speed. `initPool` must run before any dispose, since `pool` is only assigned there.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

public class CollectableSpawner<A> : MonoBehaviour where A : Collectable  {
	protected GameObjectPool<A> pool;
	protected Transform _playerPosLeft, _playerPosRight;
	protected Act<CollectableData> _callback;

	protected List<A> onScreenObjects = new List<A>();

	protected RxRef<float> _currentSpeed = new RxRef<float>(0);

	public void init(Act<CollectableData> callback, Transform playerPosLeft, Transform playerPosRight,
		RxRef<float> currentSpeed) {
		_callback = callback;
		_playerPosLeft = playerPosLeft;
		_playerPosRight = playerPosRight;
		_currentSpeed = currentSpeed;
	}

	protected void initPool(string poolTag, A pref) {
		pool = new GameObjectPool<A>(poolTag, () => Instantiate(pref),
			binding => binding.gameObject.SetActive(true),
			binding => binding.gameObject.SetActive(false),
			true);
	}


	public void disposeAll() {
		// Walks backward because `dispose` removes the current entry, and a forward loop would
		// skip the item after each removal.
		for (var i = onScreenObjects.Count - 1; 0 <= i; i--) {
			dispose(onScreenObjects[i]);
		}
	}

	void dispose(A collectable) {
		onScreenObjects.Remove(collectable);
		pool.release(collectable);
	}


	public void doUpdate(float movedNow, float cameraMinY) {
		for (var i = onScreenObjects.Count - 1; 0 <= i; i--) {
			var p = onScreenObjects[i];
			p.moveVerticallyBy(-movedNow);
			if (p.top.position.y < cameraMinY) dispose(p);
		}
	}
}
