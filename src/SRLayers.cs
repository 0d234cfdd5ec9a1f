/*
 * Exposes a fixed set of named layers, each built from a name and a number, as static properties
 * and as one read-only list. Each property reads the shared list by position, so property indices
 * and list order must match.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;

public sealed class SRLayers
{
    const string _tsInternal = "1.1.1-Unity5";
    /// <summary>
    /// The private constructor leaves only the static members usable.
    /// </summary>
    private SRLayers() { }
    public static TypeSafe.Layer Default { get { return __all[0]; } }
    public static TypeSafe.Layer TransparentFX { get { return __all[1]; } }
    public static TypeSafe.Layer Ignore_Raycast { get { return __all[2]; } }
    /// <summary>
    /// Position and number diverge here: Water is entry 3 but carries number 4, so indices are not
    /// layer numbers.
    /// </summary>
    public static TypeSafe.Layer Water { get { return __all[3]; } }
    public static TypeSafe.Layer UI { get { return __all[4]; } }
    public static TypeSafe.Layer GUI { get { return __all[5]; } }
    public static TypeSafe.Layer ReplayThumb { get { return __all[6]; } }
    public static TypeSafe.Layer Collectable { get { return __all[7]; } }
    public static TypeSafe.Layer Player { get { return __all[8]; } }
    public static TypeSafe.Layer CoinMagnet { get { return __all[9]; } }
    public static TypeSafe.Layer Coin { get { return __all[10]; } }
    /// <summary>
    /// Wrapping the array in ReadOnlyCollection makes writes through the list throw
    /// NotSupportedException.
    /// </summary>
    static IList<TypeSafe.Layer> __all = new System.Collections.ObjectModel.ReadOnlyCollection<TypeSafe.Layer>(new TypeSafe.Layer[] {
new TypeSafe.Layer("Default", 0)
,
new TypeSafe.Layer("TransparentFX", 1)
,
new TypeSafe.Layer("Ignore Raycast", 2)
,
new TypeSafe.Layer("Water", 4)
,
new TypeSafe.Layer("UI", 5)
,
new TypeSafe.Layer("GUI", 8)
,
new TypeSafe.Layer("ReplayThumb", 9)
,
new TypeSafe.Layer("Collectable", 10)
,
new TypeSafe.Layer("Player", 11)
,
new TypeSafe.Layer("CoinMagnet", 12)
,
new TypeSafe.Layer("Coin", 13)
,
});
    /// <summary>
    /// Returns the same shared list on every call, in declaration order.
    /// </summary>
    public static IList<TypeSafe.Layer> All { get { return __all; } }
}
