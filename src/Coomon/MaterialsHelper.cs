/*
 * Rotates four direction vectors about the Y axis by the material's _Rotation angle and writes
 * them into its _VectorFront, _VectorBack, _VectorLeft and _VectorRight properties when the
 * inspector button is pressed.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace Coomon
{
    public class MaterialsHelper : MonoBehaviour
    {
        public Material material;

        public Vector2 sinCos;

        public float angle = 45;

        [SerializeField] private Vector3 vectorFront = new Vector3(-1, 0, 0);
        [SerializeField] private Vector3 vectorBack = new Vector3(1, 0, 0);
        [SerializeField] private Vector3 vectorLeft = new Vector3(0, 0, 1);
        [SerializeField] private Vector3 vectorRight = new Vector3(0, 0, -1);

        [Button("UpdateMaterialVectors", ButtonSizes.Small)]
        private void UpdateMaterialVectors()
        {
            material.SetVector("_VectorFront",Calc(vectorFront));
            material.SetVector("_VectorBack",Calc(vectorBack));
            material.SetVector("_VectorLeft",Calc(vectorLeft));
            material.SetVector("_VectorRight",Calc(vectorRight));
        }

        private Vector3 Calc(Vector3 vectorIn)
        {
            // Degrees to radians, then a standard XZ rotation. Example at 90°: front (-1,0,0)
            // becomes (0,0,-1).
            var rad = material.GetFloat("_Rotation") * Mathf.PI / 180;
            var sin = Mathf.Sin(rad);
            var cos = Mathf.Cos(rad);
            // Last sine and cosine kept for inspection.
            sinCos = new Vector2(sin, cos);
            var x = cos * vectorIn.x + -sin * vectorIn.z;
            var z = sin * vectorIn.x +  cos * vectorIn.z;
            var y = vectorIn.y;

            // The Vector4 becomes the returned Vector3, so w is dropped; SetVector then receives w
            // as 0.
            return new Vector4(x, y, z, 0);
        }
    }
}
