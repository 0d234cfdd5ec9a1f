using System.Linq;
using com.beltelor.LORVARELLib.Functional;
using Random = UnityEngine.Random;

namespace Utils.WeightedRandom {
  public static class MarkovState {
    public static MarkovState<A> a<A>(A data, LazyVal<MarkovTransition<A>[]> transitions) =>
      new MarkovState<A>(data, transitions);
  }

  /// <summary>
  /// A state of a Markov chain. Its transitions are only read on the first <see cref="next"/>, so
  /// states can refer to states made after them.
  /// </summary>
  public class MarkovState<A> {
    public readonly A data;
    readonly LazyVal<MarkovTransition<A>[]> transitions;

    public MarkovState(A data, LazyVal<MarkovTransition<A>[]> transitions) {
      this.data = data;
      this.transitions = transitions;
    }

    /// <summary>
    /// A successor picked at random: each transition's chance is its weight over the sum of all.
    /// </summary>
    public MarkovState<A> next { get {
      var ts = transitions.get;
      var roll = Random.Range(0, ts.Sum(t => t.weight));
      foreach (var t in ts) {
        if (roll < t.weight) return t.state;
        roll -= t.weight;
      }
      throw new System.InvalidOperationException("Markov state has no transition with a weight above 0");
    } }
  }

  public static class MarkovTransition {
    public static MarkovTransition<A> a<A>(MarkovState<A> state, int weight) =>
      new MarkovTransition<A>(state, weight);
  }

  public struct MarkovTransition<A> {
    public readonly MarkovState<A> state;
    public readonly int weight;

    public MarkovTransition(MarkovState<A> state, int weight) {
      this.state = state;
      this.weight = weight;
    }
  }
}
