using UnityEngine;

/// <summary>
/// The water inside a piece: its level at each side and the water object that shows it.
/// </summary>
public class WaterMeshAnim : MonoBehaviour
{
    public delegate void ConnectorFilledDelegate(ModuleConnector connector, float waterLevel);

    /// <summary>
    /// Raised for each exit the water reaches once the piece is full.
    /// </summary>
    public event ConnectorFilledDelegate ConnectorFilledEvent;

    /// <summary>
    /// Indexed by ModuleConnector.type, from 0 (dry) to 1 (full). The water rises evenly, so every
    /// side holds the same level.
    /// </summary>
    [System.NonSerialized]
    public float[] waterLevelPerConnector = new float[4];

    [SerializeField]
    private GameObject water;

    public void SetWaterLevel(float level)
    {
        for (int i = 0; i < waterLevelPerConnector.Length; i++)
        {
            waterLevelPerConnector[i] = level;
        }

        water.SetActive(level > 0f);
        water.transform.localScale = new Vector3(1f, level, 1f);
    }

    public void ConnectorFilled(ModuleConnector connector, float waterLevel)
    {
        if (ConnectorFilledEvent != null)
        {
            ConnectorFilledEvent(connector, waterLevel);
        }
    }
}
