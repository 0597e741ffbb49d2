/// <summary>
/// Holds one round's statistics; the constructor and ResetValues both set every count to zero and
/// KilledBy to an empty string, which the analytics treat as no killer.
/// </summary>
public class MetricsContainer
{
	public MetricsContainer()
	{
		ResetValues();
	}
	
	public int Score { get; set; }
	public uint Experience { get; set; }
	public int FragmentsCollected { get; set; }
	public int ProgramsDestroyed { get; set; }
	public int HighestMultiplier { get; set; }
	public float MaxCorruption { get; set; }
	public float RoundTime { get; set; }
	public string KilledBy { get; set; }
	
	public void ResetValues()
	{
		Score = 0;
		Experience = 0;
		FragmentsCollected = 0;
		ProgramsDestroyed = 0;
		HighestMultiplier = 0;
		MaxCorruption = 0;
		RoundTime = 0;
		KilledBy = string.Empty;
	}
}
