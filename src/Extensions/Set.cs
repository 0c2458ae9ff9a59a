/*
 * Tests whether two F# sets share any element, by scanning one set with a predicate that checks
 * membership in the other.
 */
namespace Telnobex.Extensions {
  using System;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;
  
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static partial class Set {
    /// <summary>
    /// The set to test against comes first and the scanned set last, so the call suits F# piping.
    /// The result is false when either set is empty, since Exists then has nothing to scan or
    /// Contains never holds.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {
        1, 
        1})]
    public static bool hasCommonElement<T>(Microsoft.FSharp.Collections.FSharpSet<T> other, Microsoft.FSharp.Collections.FSharpSet<T> @this) {
      return Microsoft.FSharp.Collections.SetModule.Exists<T>(new Telnobex.Extensions.Set.OtherPredicate<T>(other), @this);
    }
    
    [global::System.Serializable]
    internal sealed partial class SetPredicate<a> : Microsoft.FSharp.Core.FSharpFunc<a, bool> {
      public Microsoft.FSharp.Collections.FSharpSet<a> set;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SetPredicate(Microsoft.FSharp.Collections.FSharpSet<a> set) {
        this.set = set;
      }

      public override bool Invoke(a x) => set.Contains(x);
    }
    
    [global::System.Serializable]
    internal sealed partial class OtherPredicate<T> : Microsoft.FSharp.Core.FSharpFunc<T, bool> {
      /// <summary>
      /// The set captured when the predicate is built; every Invoke checks membership against it.
      /// </summary>
      public Microsoft.FSharp.Collections.FSharpSet<T> other;
      
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal OtherPredicate(Microsoft.FSharp.Collections.FSharpSet<T> other) {
        this.other = other;
      }

      public override bool Invoke(T x) => other.Contains(x);
    }
  }
}
