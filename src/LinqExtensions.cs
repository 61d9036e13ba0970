/// <summary>
/// Eager ForEach extensions: each runs the action on every item at once, then returns the same
/// collection object for chaining; the second overload also passes a zero-based index.
/// </summary>
public static class LinqExtensions {
    
    public static System.Collections.Generic.IEnumerable<T> ForEach<T>(this System.Collections.Generic.IEnumerable<T> collection, System.Action<T> action) {
        foreach (T item in collection) {
            action(item);
        }
        return collection;
    }
    
    public static System.Collections.Generic.IEnumerable<T> ForEach<T>(this System.Collections.Generic.IEnumerable<T> collection, System.Action<T, int> action) {
        int index = 0;
        foreach (T item in collection) {
            action(item, index++);
        }
        return collection;
    }
}
