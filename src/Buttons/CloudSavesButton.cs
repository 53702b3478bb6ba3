using UI;

namespace Buttons
{
    /// <summary>
    /// Signs in to Play Games, which then syncs the progress with the cloud save.
    /// </summary>
    public class CloudSavesButton : Button3D
    {
        protected override void OnMouseUpAsButton()
        {
            PlayGamesScript.Instance.GPGSInit();
        }
    }
}
