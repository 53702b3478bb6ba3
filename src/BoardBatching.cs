using Board.Shapes;
using UnityEngine;

/// <summary>
/// Keeps the meshes of resting pieces static so they batch together. A piece about to turn is taken
/// out of the batch and gets its own mesh back.
/// </summary>
public class BoardBatching
{
    public void AddToBatch(GameObject meshObject)
    {
        meshObject.isStatic = true;
    }

    public void RotateShapeMesh(GameObject meshObject)
    {
        meshObject.isStatic = false;
        meshObject.GetComponent<ShapeMesh>().RestoreOriginalMesh();
    }
}
