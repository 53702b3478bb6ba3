/*
 * Forwards mouse clicks released over this object's collider to the shape's OnClick; Start cycles
 * the collider's enabled state off and on.
 */
using UnityEngine;

public class ShapeClick : MonoBehaviour
{
    public Shape shape;

    private void Start()
    {
        Collider col = GetComponent<Collider>();
        if (col)
        {
            col.enabled = false;
            col.enabled = true;
        }
    }

    public void OnMouseUpAsButton()
    {
        shape.OnClick();
    }
}
