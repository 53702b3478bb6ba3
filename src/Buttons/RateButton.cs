using UI;
using UnityEngine;

namespace Buttons
{
    /// <summary>
    /// Opens the game's page in the store it was released to.
    /// </summary>
    public class RateButton : Button3D
    {
        protected override void OnMouseUpAsButton()
        {
            Application.OpenURL(ReleaseManager.instance.GetAppLink());
        }
    }
}
