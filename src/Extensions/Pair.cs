/*
 * Builds a two-element F# list of its arguments, in order.
 */
namespace Telnobex.Extensions {
  using Microsoft.FSharp.Collections;

  public static class Pair {
    public static FSharpList<T> toList<T>(T a, T b) {
      return FSharpList<T>.Cons(a, FSharpList<T>.Cons(b, FSharpList<T>.Empty));
    }
  }
}
