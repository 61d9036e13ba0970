/// <summary>
/// Lists an enum's members; Values&lt;T&gt; casts the array from Enum.GetValues to a typed
/// sequence, so T must be an enum type.
/// </summary>
public static class EnumUtil {
    
    public static System.Collections.Generic.IEnumerable<T> Values<T>() {
        return (System.Collections.Generic.IEnumerable<T>)System.Enum.GetValues(typeof(T));
    }
    
    public static System.Array GetValues(System.Type type) {
        return System.Enum.GetValues(type);
    }
}
