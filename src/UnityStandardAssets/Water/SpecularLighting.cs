/*
 * Every frame, also in edit mode, copies a light's forward direction into the water material's
 * light-direction vector.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [RequireComponent (typeof(WaterBase))]
    [ExecuteInEditMode]
	public class SpecularLighting : MonoBehaviour
	{
        public Transform specularLight;
        private WaterBase m_WaterBase;

        public void Start()
        {
            m_WaterBase = (WaterBase)gameObject.GetComponent(typeof(WaterBase));
        }


        public void Update ()
		{
            // Refetched whenever the cache is empty, so Update still works if Start has not filled
            // it.
            if (!m_WaterBase)
            {
                m_WaterBase = (WaterBase) gameObject.GetComponent(typeof (WaterBase));
            }

		    // The shared material is written, so every renderer using it sees the change.
		    if (specularLight && m_WaterBase.sharedMaterial)
		    {
		        m_WaterBase.sharedMaterial.SetVector("_WorldLightDir", specularLight.transform.forward);
		    }
		}
	}
}
