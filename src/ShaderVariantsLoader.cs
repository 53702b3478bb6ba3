/*
 * On Awake, warms up the assigned shader variant collection unless it is already warmed up.
 */
using UnityEngine;

public class ShaderVariantsLoader : MonoBehaviour
{
    public ShaderVariantCollection shaderVariantCollection;

    private void Awake()
    {
        if (!shaderVariantCollection.isWarmedUp)
        {
            shaderVariantCollection.WarmUp();
        }
    }
}
