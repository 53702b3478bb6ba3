using UI;
using UnityEngine;

namespace Buttons
{
    /// <summary>
    /// Shown once the chapters are unlocked. A tap brings the unlock container back, where a
    /// purchase removes the ads, and moves the camera to it.
    /// </summary>
    public class NoAdsButton : Button3D
    {
        [SerializeField] private UnlockButtons unlockButtons;

        public void Enable()
        {
            normalRenderer.enabled = true;
            GetComponent<Collider>().enabled = true;
        }

        protected override void OnMouseUpAsButton()
        {
            unlockButtons.ShowUnlockContainer();
            Camera.main.GetComponent<CameraMan>().TranslateToNoAdsButtons(true);
        }
    }
}
