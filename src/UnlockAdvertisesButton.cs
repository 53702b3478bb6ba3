/*
 * Button3D variant that passes press and release to its base behaviour only while the clickable
 * flag is set.
 */
using UnityEngine;

public class UnlockAdvertisesButton : global::UI.Button3D
{
    private void Awake()
    {
        base.Awake();
    }

    // Press
    public void OnMouseDown()
    {
        if (clickable) base.OnMouseDown();
    }

    // Release
    public void OnMouseUp()
    {
        if (clickable) base.OnMouseUp();
    }

    // Mouse up as button
    public void OnMouseUpAsButton()
    {
        if (clickable)
        {
        }
    }
}
