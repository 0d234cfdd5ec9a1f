using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.Interfaces {
  // Marker interfaces for the Unity messages a MonoBehaviour handles (the methods are public).
  public interface IMB_Awake { void Awake(); }
  public interface IMB_Start { void Start(); }
  public interface IMB_OnEnable { void OnEnable(); }
  public interface IMB_Update { void Update(); }
  public interface IMB_FixedUpdate { void FixedUpdate(); }
  public interface IMB_OnTriggerEnter2D { void OnTriggerEnter2D(Collider2D collision); }
}
