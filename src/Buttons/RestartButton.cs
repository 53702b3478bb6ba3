using UI;

namespace Buttons
{
    /// <summary>
    /// The game over dialog's button that plays the level again.
    /// </summary>
    public class RestartButton : Button3D
    {
        protected override void OnMouseUpAsButton()
        {
            if (clickable)
            {
                GetComponentInParent<GameOverDialog>().Hide();
                GameManager.Instance.OnClickRestart();
            }
        }
    }
}
