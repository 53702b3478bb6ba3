/*
 * Rebuilds a cell's visual shape. SetType destroys every child object, then instantiates the
 * prefab whose Shape component matches the requested type, places it at the cell's pose and
 * parents it to the cell. For Out or In link types it marks one of the shape's first two exits as
 * final or starter, picking the exit farther from the world origin. UpdateShapeType reapplies the
 * stored ShapeType and LinkType.
 */
using System.Linq;
using UnityEngine;

public class Cell : AbstractCell
{
    public GameObject[] CellPrefabs;

    private Color GizmoColor;

    void Start()
    {
        base.Start();
    }

    public override void UpdateShapeType()
    {
        SetType(ShapeType, LinkType);
    }

    public override void SetType(ShapeTypeEnum pShapeType, LinkTypeEnum linkType)
    {
        ShapeType = pShapeType;
        LinkType = linkType;

        //Remove old prefab
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            // Walks the indices downward because DestroyImmediate removes the child at once, so
            // counting up would skip siblings.
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        if (pShapeType != ShapeTypeEnum.None)
        {
            GameObject cellPrefab = CellPrefabs.FirstOrDefault(c => c.GetComponent<Shape>().ShapeType == pShapeType);
            GameObject cellInstance = GameObject.Instantiate(cellPrefab);

            if (cellInstance != null)
            {
                cellInstance.transform.position = this.gameObject.transform.position;
                cellInstance.transform.rotation = this.gameObject.transform.rotation;
                cellInstance.transform.SetParent(this.gameObject.transform);

                if (LinkType == LinkTypeEnum.Out)
                {
                    var exits = cellInstance.GetComponentInChildren<AbstractShape>().GetExits();

                    // Compares world-space distance from the origin. Exits at (3,0,0) and (1,0,0)
                    // give 3 > 1, so exit 0 is final; on a tie exit 1 wins.
                    bool isZeroFinal =
                        Vector3.Magnitude(exits[0].transform.position) >
                        Vector3.Magnitude(exits[1].transform.position);

                    exits[0].IsFinal = isZeroFinal;
                    exits[1].IsFinal = !isZeroFinal;
                }
                else if (LinkType == LinkTypeEnum.In)
                {
                    var exits = cellInstance.GetComponentInChildren<AbstractShape>().GetExits();

                    bool isZeroStart =
                        Vector3.Magnitude(exits[0].transform.position) >
                        Vector3.Magnitude(exits[1].transform.position);

                    exits[0].IsStarter = isZeroStart;
                    exits[1].IsStarter = !isZeroStart;
                }
            }
        }
    }
    
    public override void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        base.OnDrawGizmos();
    }
}
