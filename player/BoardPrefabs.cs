using Board.Shapes;
using UnityEngine;
using Water;

namespace Player
{
    /// <summary>
    /// Builds in code the board prefabs a scene file would refer to: the cell, which holds one piece
    /// prefab per shape type, and the dust puffed after a turn.
    /// </summary>
    public static class BoardPrefabs
    {
        /// <summary>
        /// Connector spots on the sides of a piece at rotation 0, indexed by side: 0 is +Z, 1 is +X,
        /// 2 is -Z, 3 is -X. A turn of 90° takes each side to the next.
        /// </summary>
        private static readonly Vector3[] sidePositions =
        {
            new Vector3(0f, 0f, 0.5f), new Vector3(0.5f, 0f, 0f), new Vector3(0f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0f)
        };

        /// <summary>
        /// The cell prefab for BoardManager's cellPrefab.
        /// </summary>
        public static GameObject Cell()
        {
            GameObject[] pieces =
            {
                Piece(ShapeTypeEnum.Straight, 0, 2), Piece(ShapeTypeEnum.Corner, 0, 1), Piece(ShapeTypeEnum.Tee, 0, 1, 2),
                Piece(ShapeTypeEnum.StraightFixed, 0, 2), Piece(ShapeTypeEnum.CornerFixed, 0, 1), Piece(ShapeTypeEnum.TeeFixed, 0, 1, 2)
            };

            return World.MakePrefab(() =>
            {
                GameObject cell = new GameObject("Cell");
                cell.AddComponent<Cell>().CellPrefabs = pieces;
                return cell;
            });
        }

        /// <summary>
        /// A dust object in the scene being built, for ConnectionManager's dust.
        /// </summary>
        public static AfterRotateDust Dust()
        {
            GameObject dust = new GameObject("Dust");
            dust.AddComponent<ParticleSystem>();
            return dust.AddComponent<AfterRotateDust>();
        }

        /// <summary>
        /// The piece's children in order: shadow, mesh, water (hidden), one connector per side with
        /// its waterfall (hidden), and the tap collider.
        /// </summary>
        private static GameObject Piece(ShapeTypeEnum type, params int[] sides)
        {
            return World.MakePrefab(() =>
            {
                GameObject piece = new GameObject(type.ToString());
                Shape shape = piece.AddComponent<Shape>();
                WaterMeshAnim waterMeshAnim = piece.AddComponent<WaterMeshAnim>();
                WaterFilling waterFilling = piece.AddComponent<WaterFilling>();
                shape.ShapeType = type;
                shape.RefWaterAnim = waterMeshAnim;

                Child(piece, "Shadow").AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/aqueduct_ao");

                GameObject mesh = Child(piece, "Mesh");
                shape.meshFilter = mesh.AddComponent<MeshFilter>();
                shape.meshFilter.sharedMesh = Resources.Load<Mesh>("Meshes/" + type);
                mesh.AddComponent<MeshRenderer>().sharedMaterial = Resources.Load<Material>("Materials/aqueduct");
                mesh.AddComponent<ShapeMesh>();
                mesh.AddComponent<ShapeTutorialAnimator>();

                GameObject water = Child(piece, "Water");
                water.SetActive(false);
                SceneTools.Set(waterMeshAnim, "water", water);

                foreach (int side in sides)
                {
                    GameObject connectorObject = Child(piece, "Connector_" + side);
                    connectorObject.transform.localPosition = sidePositions[side];
                    ModuleConnector connector = connectorObject.AddComponent<ModuleConnector>();
                    connector.type = side;
                    connector.waterFilling = waterFilling;
                    connector.waterMeshAnim = waterMeshAnim;
                    Child(connectorObject, "Waterfall").SetActive(false);
                }

                GameObject tap = Child(piece, "Tap");
                tap.AddComponent<BoxCollider>();
                tap.AddComponent<ShapeClick>().shape = shape;
                return piece;
            });
        }

        private static GameObject Child(GameObject parent, string name)
        {
            GameObject child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            return child;
        }
    }
}
