// Stand-in for Pigeon Coop's trail renderers (PigeonCoopToolkit.Effects.Trails): SmoothTrail with its trail data, holding state.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	/// <summary>How a trail looks: its colour over a point's life and how long a point lives (seconds).</summary>
	[System.Serializable]
	public class TrailRendererData
	{
		public Gradient ColorOverLife = new Gradient();
		public float Lifetime = 1f;
	}

	/// <summary>A trail behind its object; new points are laid while Emit is on.</summary>
	public class SmoothTrail : MonoBehaviour
	{
		public TrailRendererData TrailData = new TrailRendererData();
		public bool Emit;
	}
}
