// Stand-in for the UnityEngine attributes the scripts carry. SerializeField and RequireComponent are
// honoured (Instantiate copies [SerializeField] fields; AddComponent adds required components first).
using System;

namespace UnityEngine {
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute { }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute {
    public Type m_Type0;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
  }

  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public sealed class HeaderAttribute : Attribute {
    public readonly string header;
    public HeaderAttribute(string header) { this.header = header; }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CreateAssetMenuAttribute : Attribute {
    public string menuName { get; set; }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class SelectionBaseAttribute : Attribute { }
}
