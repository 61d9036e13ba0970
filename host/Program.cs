// The start: does the engine's part for the first scene (filled in with the boot issue).
public static class Program
{
	public static int Main() { return 0; }
}
