using UI;

namespace Buttons
{
    /// <summary>
    /// Turns all sound off and on. The button is greyed out while sound is off.
    /// </summary>
    public class SoundButton : Button3D
    {
        private void Start()
        {
            ShowState(SoundManager.Instance.soundOn);
        }

        protected override void OnMouseUpAsButton()
        {
            ShowState(SoundManager.Instance.SoundOnOff());
        }

        private void ShowState(bool soundOn)
        {
            normalRenderer.color = soundOn ? Style.Instance.style.button3DNormal : Style.Instance.style.button3DDisabled;
        }
    }
}
