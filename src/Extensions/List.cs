/*
 * Lazily computes the edits that turn an old list into a new one, using a caller-supplied equality
 * between the two element types. One cursor walks each list. Matching elements advance both
 * cursors. Unmatched old elements become removals. New elements become additions, positioned by
 * old-list index.
 */
namespace Telnobex.Extensions {
  using System.Collections.Generic;
  using DomainTypes;
  using Microsoft.FSharp.Collections;
  using Microsoft.FSharp.Core;
  
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class List {
    /// <summary>
    /// The equality function receives the old element first and the new element second; nothing
    /// runs until the result sequence is enumerated.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {
        1, 
        1, 
        1})]
    public static System.Collections.Generic.IEnumerable<DomainTypes.DiffResult<n>> diff<o, n>(Microsoft.FSharp.Collections.FSharpList<o> oldList, Microsoft.FSharp.Collections.FSharpList<n> newList, Microsoft.FSharp.Core.FSharpFunc<o, Microsoft.FSharp.Core.FSharpFunc<n, bool>> equals) {
      int iOld = 0;
      int oldEnd = oldList.Length;
      int iNew = 0;
      int newEnd = newList.Length;
      while (iOld != oldEnd || iNew != newEnd) {
        if (iOld == oldEnd) {
          // Once the old list is used up, every remaining new element is added at index oldEnd,
          // just past the last old element.
          yield return DomainTypes.DiffResult<n>.NewAdded(oldEnd, newList[iNew]);
          iNew = iNew + 1;
        }
        else if (iNew == newEnd) {
          yield return DomainTypes.DiffResult<n>.NewRemoved(iOld);
          iOld = iOld + 1;
        }
        else if (Microsoft.FSharp.Core.FSharpFunc<o, n>.InvokeFast<bool>(equals, oldList[iOld], newList[iNew])) {
          iNew = iNew + 1;
          iOld = iOld + 1;
        }
        else {
          // On a mismatch, look for the current old element in the rest of the new list (the slice
          // iNew..newEnd-1 is inclusive). For example, with old [a;b] and new [a;c;b], at iOld=1
          // and iNew=1 b is found at offset 1, so c is added at 1 and both cursors move past b.
          Microsoft.FSharp.Core.FSharpOption<int> foundNew = Microsoft.FSharp.Collections.SeqModule.TryFindIndex<n>(
            Microsoft.FSharp.Core.FSharpFunc<n, bool>.FromConverter(value => Microsoft.FSharp.Core.FSharpFunc<o, n>.InvokeFast<bool>(equals, oldList[iOld], value)),
            newList.GetSlice(Microsoft.FSharp.Core.FSharpOption<int>.Some(iNew), Microsoft.FSharp.Core.FSharpOption<int>.Some(newEnd - 1)));
          if (foundNew != null) {
            int foundNew0 = foundNew.Value + iNew;
            for (int i = iNew; i <= foundNew0 - 1; i++) {
              yield return DomainTypes.DiffResult<n>.NewAdded(iOld, newList[i]);
            }
            iNew = foundNew0 + 1;
            iOld = iOld + 1;
          }
          else {
            yield return DomainTypes.DiffResult<n>.NewRemoved(iOld);
            iOld = iOld + 1;
          }
        }
      }
    }
  }
}
