/// <summary>
/// Four volume categories, UI, FX, Music and Overlay, numbered 0 to 3 by default.
/// </summary>
public enum VolumeType { UI, FX, Music, Overlay}
