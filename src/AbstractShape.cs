using UnityEngine;

/// <summary>
/// A piece on the board: its type, its connectors and its water, and the events raised when it turns.
/// </summary>
public abstract class AbstractShape : MonoBehaviour
{
    public delegate void RotateDelegate(Shape shape);

    public event RotateDelegate RotateStartEvent;

    public event RotateDelegate RotateFinishEvent;

    public ShapeTypeEnum ShapeType;

    public WaterMeshAnim RefWaterAnim;

    private ModuleConnector[] exits;

    /// <summary>
    /// The connectors below the piece, in the order of its children.
    /// </summary>
    public ModuleConnector[] GetExits()
    {
        if (exits == null)
        {
            exits = GetComponentsInChildren<ModuleConnector>();
        }

        return exits;
    }

    protected void StartRotateEvent(Shape shape)
    {
        if (RotateStartEvent != null)
        {
            RotateStartEvent(shape);
        }
    }

    protected void FinishRotateEvent(Shape shape)
    {
        if (RotateFinishEvent != null)
        {
            RotateFinishEvent(shape);
        }
    }
}
