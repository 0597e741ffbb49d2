// Stand-in for the Vector Grid asset (VectorGrid, VectorGridForce): components the game only places, scales and enables.
using UnityEngine;

/// <summary>The warping background grid; the game only moves and scales its transform.</summary>
public class VectorGrid : MonoBehaviour { }

/// <summary>A force pushing the grid where it sits; the game only turns it on and off (enabled).</summary>
public class VectorGridForce : MonoBehaviour { }
