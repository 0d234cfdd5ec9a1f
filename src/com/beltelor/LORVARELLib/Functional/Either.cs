/*
 * A two-sided value in which isLeft says whether left or right is held, and the other slot stays
 * default. mapLeft and mapRight transform only the held side, and fold turns either side into one
 * result type.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>Either a left value (by convention an error) or a right value.</summary>
  public struct Either<A, B> {
    public readonly bool isLeft;
    readonly A left;
    readonly B right;

    public Either(A left) {
      isLeft = true;
      this.left = left;
      right = default(B);
    }

    public Either(B right) {
      isLeft = false;
      left = default(A);
      this.right = right;
    }

    public Either<C, B> mapLeft<C>(Fn<A, C> f) =>
      isLeft ? new Either<C, B>(f(left)) : new Either<C, B>(right);

    public Either<A, C> mapRight<C>(Fn<B, C> f) =>
      isLeft ? new Either<A, C>(left) : new Either<A, C>(f(right));

    /// <summary>
    /// Only one of the two functions runs, chosen by isLeft.
    /// </summary>
    public C fold<C>(Fn<A, C> onLeft, Fn<B, C> onRight) => isLeft ? onLeft(left) : onRight(right);

    public override string ToString() => isLeft ? $"Left({left})" : $"Right({right})";
  }
}
