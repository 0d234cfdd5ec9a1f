// Stand-in for Unity's 2D physics (Physics2D, Rigidbody2D, Collider2D, CircleCollider2D, ForceMode2D,
// RigidbodyConstraints2D): bodies moved by forces, gravity and velocity at each fixed step; trigger
// overlaps between circle colliders send OnTriggerEnter2D; presses on colliders send OnMouseDown.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public enum ForceMode2D { Force = 0, Impulse = 1 }

  [Flags]
  public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4 }

  public sealed class Rigidbody2D : Component {
    [NonSerialized] Vector2 force;

    public Vector2 velocity { get; set; }
    public float mass { get; set; } = 1;
    /// <summary>Linear drag: velocity *= 1 / (1 + dt * drag) each step.</summary>
    public float drag { get; set; }
    public float gravityScale { get; set; } = 1;
    /// <summary>Kinematic bodies ignore forces and gravity but still move by their velocity.</summary>
    public bool isKinematic { get; set; }
    public RigidbodyConstraints2D constraints { get; set; }

    /// <summary>Force accumulates until the next fixed step; Impulse changes velocity now.</summary>
    public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) {
      if (mode == ForceMode2D.Impulse) velocity += force / mass;
      else this.force += force;
    }

    internal void step(float dt) {
      var v = velocity;
      if (!isKinematic) v = (v + (Physics2D.gravity * gravityScale + force / mass) * dt) * (1 / (1 + dt * drag));
      force = Vector2.zero;
      if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0;
      if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0;
      velocity = v;
      var p = transform.position;
      transform.position = new Vector3(p.x + v.x * dt, p.y + v.y * dt, p.z);
    }
  }

  public abstract class Collider2D : Behaviour {
    public bool isTrigger { get; set; }
    public Vector2 offset { get; set; }
    /// <summary>The Rigidbody2D on this object or the nearest parent.</summary>
    public Rigidbody2D attachedRigidbody {
      get {
        for (var t = transform; t != null; t = t.parent) {
          var r = t.GetComponent<Rigidbody2D>();
          if (r != null) return r;
        }
        return null;
      }
    }
    internal Vector3 worldCenter => transform.TransformPoint(offset);
    internal abstract float worldRadius { get; }
  }

  public sealed class CircleCollider2D : Collider2D {
    public float radius { get; set; } = 0.5f;
    internal override float worldRadius {
      get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
    }
  }

  public static class Physics2D {
    public static Vector2 gravity = new Vector2(0, -9.81f);
    static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

    static bool live(Collider2D c) => !c.destroyed && c.enabled && c.gameObject.live;
    static List<Collider2D> colliders() => Engine.live<Collider2D>().FindAll(c => c.enabled);

    internal static void simulate(float dt) {
      foreach (var b in Engine.live<Rigidbody2D>()) b.step(dt);
      var cs = colliders();
      var now = new HashSet<(Collider2D, Collider2D)>();
      var entered = new List<(Collider2D, Collider2D)>();
      for (var i = 0; i < cs.Count; i++)
        for (var j = i + 1; j < cs.Count; j++) {
          Collider2D a = cs[i], b = cs[j];
          if (!a.isTrigger && !b.isTrigger || a.attachedRigidbody == b.attachedRigidbody) continue;
          Vector2 d = a.worldCenter - b.worldCenter;
          if (d.magnitude >= a.worldRadius + b.worldRadius) continue;
          now.Add((a, b));
          if (!touching.Contains((a, b))) entered.Add((a, b));
        }
      touching = now;
      // A script that deactivates its object in the handler gets no further calls this step.
      foreach (var (a, b) in entered) {
        if (live(a) && live(b)) Engine.sendAll(a.gameObject, "OnTriggerEnter2D", b);
        if (live(a) && live(b)) Engine.sendAll(b.gameObject, "OnTriggerEnter2D", a);
      }
    }

    /// <summary>A press at a screen point: OnMouseDown on the nearest collider under it, seen through Camera.main.</summary>
    internal static void mouseDown(Vector2 screenPoint) {
      var cam = Camera.main;
      if (cam == null) return;
      Vector2 p = cam.ScreenToWorldPoint(screenPoint);
      Collider2D hit = null;
      foreach (var c in colliders())
        if (((Vector2)c.worldCenter - p).magnitude <= c.worldRadius && (hit == null || c.transform.position.z < hit.transform.position.z))
          hit = c;
      if (hit != null) Engine.sendAll(hit.gameObject, "OnMouseDown");
    }

    /// <summary>A disabled or deactivated collider loses its contacts: the next overlap is a new enter.</summary>
    internal static void forget(Collider2D c) => touching.RemoveWhere(p => ReferenceEquals(p.Item1, c) || ReferenceEquals(p.Item2, c));

    internal static void reset() {
      touching.Clear();
      gravity = new Vector2(0, -9.81f);
    }
  }
}
