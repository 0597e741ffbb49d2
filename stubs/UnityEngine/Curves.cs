// Stand-in for Unity's engine (UnityEngine): AnimationCurve with Keyframe, Gradient with its colour and alpha keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> keyframes = new List<Keyframe>();
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// A copy of the keys, sorted by time; setting replaces them all.
        public Keyframe[] keys
        {
            get => keyframes.ToArray();
            set { keyframes.Clear(); if (value != null) keyframes.AddRange(value); keyframes.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        public int AddKey(Keyframe key)
        {
            if (keyframes.Exists(e => e.time == key.time)) return -1;
            int i = keyframes.FindIndex(e => e.time > key.time);
            if (i < 0) i = keyframes.Count;
            keyframes.Insert(i, key);
            return i;
        }

        /// Cubic Hermite between neighbouring keys (left key's outTangent, right key's inTangent); clamped outside the keys.
        public float Evaluate(float time)
        {
            if (keyframes.Count == 0) return 0f;
            // Before the first key and after the last this always holds the end values, while
            // Unity's curve follows preWrapMode and postWrapMode, which default to clamping.
            if (time <= keyframes[0].time) return keyframes[0].value;
            if (time >= keyframes[keyframes.Count - 1].time) return keyframes[keyframes.Count - 1].value;
            int i = 1;
            while (keyframes[i].time < time) i++;
            Keyframe a = keyframes[i - 1], b = keyframes[i];
            float dt = b.time - a.time, s = (time - a.time) / dt, m0 = a.outTangent * dt, m1 = b.inTangent * dt;
            if (float.IsInfinity(m0) || float.IsInfinity(m1)) return a.value;
            float s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * m1;
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// These key arrays are plain public fields, so changing an element of the array read here
        /// changes the gradient, unlike Unity, whose colorKeys and alphaKeys getters hand back
        /// copies.
        /// </summary>
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// The two arrays are stored as given, not copied, so a caller who later edits them edits
        /// this gradient; Unity's SetKeys copies them, so later edits leave the gradient unchanged.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }

        /// Linear between keys, held past the first and last key.
        public Color Evaluate(float time)
        {
            Color c = Color.white;
            int n = colorKeys?.Length ?? 0;
            if (n > 0)
            {
                int i = 0;
                while (i < n && colorKeys[i].time < time) i++;
                if (i == 0) c = colorKeys[0].color;
                else if (i == n) c = colorKeys[n - 1].color;
                else { var p = colorKeys[i - 1]; var q = colorKeys[i]; c = Color.Lerp(p.color, q.color, (time - p.time) / (q.time - p.time)); }
            }
            n = alphaKeys?.Length ?? 0;
            if (n > 0)
            {
                int i = 0;
                while (i < n && alphaKeys[i].time < time) i++;
                if (i == 0) c.a = alphaKeys[0].alpha;
                else if (i == n) c.a = alphaKeys[n - 1].alpha;
                else { var p = alphaKeys[i - 1]; var q = alphaKeys[i]; c.a = Mathf.Lerp(p.alpha, q.alpha, (time - p.time) / (q.time - p.time)); }
            }
            return c;
        }
    }
}
