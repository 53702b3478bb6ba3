using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds the board of a level: one cell per entry, one unit apart and centred on the world origin,
/// so the connectors of neighbouring pieces meet. Column x runs along world X and row y along Z.
/// </summary>
public class BoardManager : MonoBehaviour
{
    public static BoardManager Instance;

    public List<Cell> boardCellList = new List<Cell>();
    public LevelScriptableObject level;
    public BoardBatching boardBatching { get; private set; }

    [SerializeField]
    private GameObject cellPrefab;

    void Awake()
    {
        Instance = this;
        boardBatching = new BoardBatching();
    }

    /// <summary>
    /// Cells are named Cell_x_y. Each takes the level's rotation, which its piece copies.
    /// </summary>
    public void LoadFromScriptableObj(LevelScriptableObject level)
    {
        this.level = level;

        float centerX = (level.Cells.Min(c => c.x) + level.Cells.Max(c => c.x)) / 2f;
        float centerY = (level.Cells.Min(c => c.y) + level.Cells.Max(c => c.y)) / 2f;

        foreach (LevelCell cellData in level.Cells)
        {
            GameObject cellObject = Instantiate(cellPrefab);
            cellObject.name = "Cell_" + cellData.x + "_" + cellData.y;
            cellObject.transform.position = new Vector3(cellData.x - centerX, 0f, cellData.y - centerY);
            cellObject.transform.localEulerAngles = new Vector3(0f, cellData.rotation, 0f);
            cellObject.transform.SetParent(transform);

            Cell cell = cellObject.GetComponent<Cell>();
            cell.SetType(cellData.ShapeType, cellData.LinkType);
            boardCellList.Add(cell);

            Shape shape = cellObject.GetComponentInChildren<Shape>();
            if (shape != null)
            {
                boardBatching.AddToBatch(shape.meshFilter.gameObject);
            }
        }
    }

    /// <summary>
    /// Turns every piece back to its cell's rotation, the level's. The pieces themselves stay.
    /// </summary>
    public void Restart()
    {
        foreach (Cell cell in boardCellList)
        {
            AbstractShape shape = cell.GetComponentInChildren<AbstractShape>();
            if (shape != null)
            {
                shape.transform.rotation = cell.transform.rotation;
            }
        }
    }
}
