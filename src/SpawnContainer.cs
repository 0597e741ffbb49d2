using UnityEngine;

// pairs a SpawnCurve with the spawn delay calculated from it
[System.Serializable]
public class SpawnContainer {
	public SpawnCurve Curve;
	public float SpawnDelay;

	// Stub default constructor
	public SpawnContainer () {}

	// Constructor
	public SpawnContainer ( SpawnCurve curve, float spawnDelay ) {
		this.Curve = curve;
		this.SpawnDelay = spawnDelay;
	}

	// We need to recalculate our delay after initiation
	public void Recalculate () {
		// The delay comes from the current difficulty, so it must be recalculated whenever the
		// difficulty changes.
		this.SpawnDelay = GameManager.Instance.Difficulty.GetFloatValue( this.Curve );
	}
}
