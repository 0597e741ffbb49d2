using UnityEngine;

// Responsible for setting the sorting layer, sorting order and render
// queue of the renderer on this object.
[RequireComponent(typeof(Renderer))]
public class RendererSorter : MonoBehaviour {

	// obv. the sorting layer name, lol.
	public string sortingLayerName;
	public int sortingOrder;
	/// <summary>
	/// The default of 3000 is Unity's Transparent render queue.
	/// </summary>
	public int renderQueue = 3000;

	// [CALLED BY ENGINE]@Awake
	void Awake () {
		GetComponent<Renderer>().sortingLayerName = sortingLayerName;
		GetComponent<Renderer>().sortingOrder = sortingOrder;
		// Sets the queue on the shared material, so every renderer using that material is
		// affected.
		GetComponent<Renderer>().sharedMaterial.renderQueue = renderQueue;
	}
}
