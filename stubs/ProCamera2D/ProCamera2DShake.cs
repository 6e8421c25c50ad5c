// Stand-in for ProCamera2D's shake extension, which no registry serves: shaking moves the camera it
// sits on by the preset's strength for the preset's duration (real time), then puts it back.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DShake : MonoBehaviour
    {
        [System.Serializable]
        public class ShakePreset { public Vector2 Strength = new Vector2(0.3f, 0.3f); public float Duration = 0.3f; }

        static ProCamera2DShake _instance;
        public static ProCamera2DShake Instance => _instance != null ? _instance : (_instance = FindObjectOfType<ProCamera2DShake>());

        public List<ShakePreset> ShakePresets = new List<ShakePreset> { new ShakePreset(), new ShakePreset(), new ShakePreset() };
        /// <summary>Stand-in: how many shakes were asked for.</summary>
        [System.NonSerialized] public int shakeCount;

        public void ShakeUsingPreset(int presetIndex)
        {
            shakeCount++;
            var preset = ShakePresets[Mathf.Clamp(presetIndex, 0, ShakePresets.Count - 1)];
            StartCoroutine(Shake(preset));
        }

        IEnumerator Shake(ShakePreset preset)
        {
            Vector3 origin = transform.localPosition;
            float end = Time.unscaledTime + preset.Duration;
            while (Time.unscaledTime < end)
            {
                transform.localPosition = origin + new Vector3(Random.Range(-1f, 1f) * preset.Strength.x, Random.Range(-1f, 1f) * preset.Strength.y, 0);
                yield return null;
            }
            transform.localPosition = origin;
        }
    }
}
