// Stand-in for Unity Standard Assets' WaterBase (UnityStandardAssets.Water): the component that
// holds the water material which SpecularLighting writes the light direction into.
using UnityEngine;

namespace UnityStandardAssets.Water
{
    public class WaterBase : MonoBehaviour
    {
        public Material sharedMaterial;
    }
}
