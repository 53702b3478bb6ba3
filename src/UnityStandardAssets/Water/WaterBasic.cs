/*
 * Scrolls the water's wave offsets every frame, also in edit mode, from the speed and scale stored
 * on the shared material.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
	[ExecuteInEditMode]
	public class WaterBasic : MonoBehaviour
    {
		// Update is called once per frame
		void Update()
		{
			Renderer renderer = GetComponent<Renderer>();
			if (!renderer)
				return;

			Material mat = renderer.sharedMaterial;
			if (!mat)
				return;

			Vector4 waveSpeed = mat.GetVector("WaveSpeed");
			float waveScale = mat.GetFloat("_WaveScale");

			float t = (Time.time / 20.0f);
			// Each component is the fractional part of speed × time/20 × scale: speed 1, scale 0.5
			// and time 50 give 1.25, which is stored as 0.25.
			Vector4 offsetClamped = new Vector4(Mathf.Repeat(waveSpeed.x * (t * waveScale), 1.0f), Mathf.Repeat(waveSpeed.y * (t * waveScale), 1.0f), Mathf.Repeat(waveSpeed.z * (t * waveScale), 1.0f), Mathf.Repeat(waveSpeed.w * (t * waveScale), 1.0f));
			mat.SetVector("_WaveOffset", offsetClamped);
		}
	}
}
