using UI;

namespace Buttons
{
    /// <summary>
    /// The game over dialog's button that goes back to the menu.
    /// </summary>
    public class ContinueButton : Button3D
    {
        protected override void OnMouseUpAsButton()
        {
            if (clickable)
            {
                GetComponentInParent<GameOverDialog>().Hide();
                GameManager.Instance.OnClickContinue();
            }
        }
    }
}
