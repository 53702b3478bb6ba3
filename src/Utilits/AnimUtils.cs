using UnityEngine;
using VoxelBusters.DesignPatterns;

namespace Utilits
{
    /// <summary>
    /// Shows or hides together every active AnimatableObject below a transform.
    /// </summary>
    public class AnimUtils : SingletonPattern<AnimUtils>
    {
        public void StartShow(Transform parent)
        {
            foreach (AnimatableObject animatable in parent.GetComponentsInChildren<AnimatableObject>())
            {
                animatable.InitBeforeShow();
                animatable.Show();
            }
        }

        /// <summary>
        /// The objects stay active: their renderers are switched off at the end of the fade.
        /// </summary>
        public void StartHide(Transform parent)
        {
            foreach (AnimatableObject animatable in parent.GetComponentsInChildren<AnimatableObject>())
            {
                animatable.Hide();
            }
        }
    }
}
