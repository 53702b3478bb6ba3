/*
 * Mirrors this component's enabled state into a pair of global shader keywords, switching vertex
 * displacement on or off for every shader that reads them.
 */
using UnityEngine;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode]
    [RequireComponent (typeof(WaterBase))]
    public class Displace : MonoBehaviour
    {
        public void Awake()
        {
            // Sets the keywords from the current enabled state right at Awake.
            if(enabled)
                OnEnable();
            else
                OnDisable();
        }
        public void OnEnable()
        {
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
        }

        public void OnDisable()
        {
            Shader.EnableKeyword("WATER_VERTEX_DISPLACEMENT_OFF");
            Shader.DisableKeyword("WATER_VERTEX_DISPLACEMENT_ON");
        } 
    }
}
