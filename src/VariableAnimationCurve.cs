using UnityEngine;

/// <summary>
/// A simple class for indicating an animation curve can be driven by more than just
/// game Time.deltaTime, such as spawn rate, corruption, etc.
/// </summary>
[System.Serializable]
public class VariableAnimationCurve
{
    /// <summary>
    /// Serialized so the curve and its flag can be edited in the inspector.
    /// </summary>
    public AnimationCurve Curve = null;
    public bool IsBasedOnCorruption = false;

    public override string ToString()
    {
        // Encodes the curve through Helpers; the 2 is passed through as given.
        return Helpers.ConvertVAnimCurveToString(this, 2);
    }

    public static VariableAnimationCurve FromString(string encodedData)
    {
        // Inverse of ToString; the string should come from ToString.
        return Helpers.ConvertStringToVAnimCurve(encodedData);
    }
}
