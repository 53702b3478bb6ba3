using UnityEngine;

/// <summary>
/// A board cell: which piece it holds and how that piece links to the water.
/// </summary>
public abstract class AbstractCell : MonoBehaviour
{
    public ShapeTypeEnum ShapeType;
    public LinkTypeEnum LinkType;

    /// <summary>
    /// Builds the piece only for a cell that holds none yet, such as one placed by hand. A piece the
    /// board has already built stays, so listeners that hold it keep a live piece.
    /// </summary>
    protected void Start()
    {
        if (GetComponentInChildren<AbstractShape>() == null)
        {
            UpdateShapeType();
        }
    }

    public abstract void SetType(ShapeTypeEnum pShapeType, LinkTypeEnum linkType);

    public abstract void UpdateShapeType();

    public virtual void OnDrawGizmos()
    {
    }
}
