// Stand-in for AdvancedInspector's [Inspect]: an editor hint with no effect at run time.
using System;

namespace AdvancedInspector {
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
  public class InspectAttribute : Attribute {
    // Name of the member that decides whether the inspector shows the field.
    public readonly string condition;
    public InspectAttribute(string condition) { this.condition = condition; }
  }
}
