/// <summary>
/// Event data carrying one value of type T, set by the constructor and read-only to callers.
/// </summary>
public class EventArgs<T> : System.EventArgs {
    
    public EventArgs(T val) {
        Value = val;
    }
    
    public T Value {
        get;
        private set;
    }
}

/// <summary>
/// Invokes a delegate only when it is non-null, so raising an event with no subscribers does
/// nothing; the generic form wraps the value in EventArgs&lt;T&gt;.
/// </summary>
public static class EventExtensions {
    
    public static void Raise(this System.EventHandler handler, object sender, System.EventArgs e = null) {
        System.EventHandler handlerCopy = handler;
        if (handlerCopy == null) {
            return;
        }
        handlerCopy(sender, e);
    }
    
    public static void Raise<T>(this System.EventHandler<EventArgs<T>> handler, object sender, T value) {
        System.EventHandler<EventArgs<T>> handlerCopy = handler;
        if (handlerCopy == null) {
            return;
        }
        handlerCopy(sender, new EventArgs<T>(value));
    }
}

public static class SystemExtensions {
    
    public static string RemoveNumbers(this string str) {
        // Digits are replaced by the empty string, so "Lap12a" becomes "Lapa".
        return str.Replace(string.Empty, "0", "1", "2", "3", "4", "5", "6", "7", "8", "9");
    }
    
    public static bool IsOneOf<T>(this T value, params T[] values) {
        return System.Array.IndexOf(values, value) >= 0;
    }
    
    public static string Replace(this string str, string replacement, params string[] toReplace) {
        // Runs string.Replace once per entry, each on the previous result; an empty toReplace
        // returns str unchanged.
        return System.Linq.Enumerable.Aggregate(toReplace, str, (current, c) => current.Replace(c, replacement));
    }
    
    /// <summary>
    /// Places 1 to 10 use localised labels, and all other numbers get digits plus an English
    /// suffix.
    /// </summary>
    public static string Ordinal(this int number) {
        switch (number) {
            case 1:
                return LocalisationUtility.GetLabel(LabelID.First);
            case 2:
                return LocalisationUtility.GetLabel(LabelID.Second);
            case 3:
                return LocalisationUtility.GetLabel(LabelID.Third);
            case 4:
                return LocalisationUtility.GetLabel(LabelID.Fourth);
            case 5:
                return LocalisationUtility.GetLabel(LabelID.Fifth);
            case 6:
                return LocalisationUtility.GetLabel(LabelID.Sixth);
            case 7:
                return LocalisationUtility.GetLabel(LabelID.Seventh);
            case 8:
                return LocalisationUtility.GetLabel(LabelID.Eighth);
            case 9:
                return LocalisationUtility.GetLabel(LabelID.Ninth);
            case 10:
                return LocalisationUtility.GetLabel(LabelID.Tenth);
        }
        // Tens digit: for 112, 112/10f is 11.2, floored 11, mod 10 gives 1, so 111 to 113 get "th"
        // rather than st/nd/rd.
        double tens = System.Math.Floor(number / 10f) % 10d;
        if (System.Math.Abs(tens - 1d) < float.Epsilon) {
            return number + "th";
        }
        switch (number % 10) {
            case 1:
                return number + "st";
            case 2:
                return number + "nd";
            case 3:
                return number + "rd";
            default:
                return number + "th";
        }
    }
    
    public static string GetLapString(this System.TimeSpan lapTime, bool displayZeroes = false) {
        string lapString;
        if (displayZeroes || lapTime != default(System.TimeSpan)) {
            // Minutes and seconds are components, so hours drop out: 1h 2m 3.456s shows
            // "02:03:45". The last field is the first two digits of zero-padded milliseconds, so 5
            // ms gives "00".
            lapString = string.Format("{0:00}:{1:00}:{2:00}", lapTime.Minutes, lapTime.Seconds, lapTime.Milliseconds.ToString("D3").Substring(0, 2));
        } else {
            // Yields "--:--:-- " with a trailing space.
            lapString = string.Format("{0}{0}:{0}{0}:{0}{0} ", '-');
        }
        return lapString;
    }
}

/// <summary>
/// AddToParentLocal keeps lhs's local position, rotation and scale across re-parenting, so lhs sits
/// at the same offset from its new parent. Setting parent alone would keep its world placement
/// instead.
/// </summary>
public static class TransformExtensions {
    
    public static void AddToParentLocal(this UnityEngine.Transform lhs, UnityEngine.Transform rhs) {
        UnityEngine.Vector3 localPosition = lhs.transform.localPosition;
        UnityEngine.Quaternion localRotation = lhs.transform.localRotation;
        UnityEngine.Vector3 localScale = lhs.transform.localScale;
        lhs.parent = rhs;
        lhs.transform.localPosition = localPosition;
        lhs.transform.localRotation = localRotation;
        lhs.transform.localScale = localScale;
    }
    
    /// <summary>
    /// SetX, SetY and SetZ change one coordinate of the local position (Space.Self) or of the
    /// world position (Space.World).
    /// </summary>
    public static void SetX(this UnityEngine.Transform transform, float x, UnityEngine.Space space = UnityEngine.Space.Self) {
        UnityEngine.Vector3 p = space == UnityEngine.Space.Self ? transform.localPosition : transform.position;
        SetPosition(transform, new UnityEngine.Vector3(x, p.y, p.z), space);
    }
    
    public static void SetY(this UnityEngine.Transform transform, float y, UnityEngine.Space space = UnityEngine.Space.Self) {
        UnityEngine.Vector3 p = space == UnityEngine.Space.Self ? transform.localPosition : transform.position;
        SetPosition(transform, new UnityEngine.Vector3(p.x, y, p.z), space);
    }
    
    public static void SetZ(this UnityEngine.Transform transform, float z, UnityEngine.Space space = UnityEngine.Space.Self) {
        UnityEngine.Vector3 p = space == UnityEngine.Space.Self ? transform.localPosition : transform.position;
        SetPosition(transform, new UnityEngine.Vector3(p.x, p.y, z), space);
    }
    
    private static void SetPosition(UnityEngine.Transform transform, UnityEngine.Vector3 position, UnityEngine.Space space) {
        if (space == UnityEngine.Space.Self) {
            transform.localPosition = position;
        } else {
            transform.position = position;
        }
    }
    
    /// <summary>
    /// Copies from rhs into lhs.
    /// </summary>
    public static void CopyLocal(this UnityEngine.Transform lhs, UnityEngine.Transform rhs) {
        lhs.transform.localPosition = rhs.transform.localPosition;
        lhs.transform.localRotation = rhs.transform.localRotation;
        lhs.transform.localScale = rhs.transform.localScale;
    }
}
