using UnityEngine;
using Water;

/// <summary>
/// One open side of a piece, where water comes in or goes out. Its parent transform is its piece.
/// </summary>
public class ModuleConnector : MonoBehaviour
{
    /// <summary>
    /// The side of the piece this connector sits on: the index into waterLevelPerConnector.
    /// </summary>
    public int type;

    public bool IsStarter;
    public bool IsFinal;
    public bool IsValve;
    public bool InRotating;
    public WaterStateEnum WaterState;

    public WaterFilling waterFilling;
    public WaterMeshAnim waterMeshAnim;

    public float GetWaterLevel()
    {
        return waterMeshAnim.waterLevelPerConnector[type];
    }
}
