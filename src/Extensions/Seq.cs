namespace Telnobex.Extensions {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Microsoft.FSharp.Core;

  public static class Seq {
    /// <summary>
    /// The elements whose key no other element shares, in their order.
    /// </summary>
    public static IEnumerable<T> onlyUniqueBy<T, K>(FSharpFunc<T, K> key, IEnumerable<T> source) {
      return source.GroupBy(key.Invoke).Where(group => group.Count() == 1).Select(group => group.First());
    }
  }
}
