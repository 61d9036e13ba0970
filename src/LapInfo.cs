/// <summary>
/// Best and last-race times of one track, in seconds; 0 means no time yet. Saved with the
/// player's data, so its fields are public.
/// </summary>
[System.Serializable]
public struct LapInfo
{
	public float bestLap;
	public float bestTotalTime;
	public float bestLapLastRace;
	public float totalTimeLastRace;
}
