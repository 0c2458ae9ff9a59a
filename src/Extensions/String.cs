/*
 * Small string helpers: joining a sequence with a separator, and removing the trailing extension
 * from a path.
 */
namespace Telnobex.Extensions {
  using System;
  using System.Collections.Generic;
  using Microsoft.FSharp.Core;
  
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
  public static class String {
    [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] {
        1, 
        1})]
    public static string join(string separator, System.Collections.Generic.IEnumerable<System.String> strings) {
      return string.Join(separator, strings);
    }
    
    /// <summary>
    /// Cuts at the last dot anywhere in the string, so "a.tar.gz" becomes "a.tar", and a dot inside
    /// a directory name also counts.
    /// </summary>
    public static string dropExtension(string path) {
      int dot = path.LastIndexOf('.');
      // LastIndexOf returns -1 when there is no dot.
      switch (dot) {
        case -1:
          return path;
        default:
          return path.Substring(0, dot);
      }
    }
  }
}
