namespace Telnobex.Extensions.DomainTypes {
  /// <summary>
  /// One change from an old list to a new one: a new value added before the old index, or the old
  /// entry at that index removed.
  /// </summary>
  public abstract class DiffResult<T> {
    public sealed class Added : DiffResult<T> {
      public int index;
      public T value;
    }

    public sealed class Removed : DiffResult<T> {
      public int index;
    }

    public static DiffResult<T> NewAdded(int index, T value) => new Added { index = index, value = value };

    public static DiffResult<T> NewRemoved(int index) => new Removed { index = index };
  }
}
