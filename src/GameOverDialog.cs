using System;
using System.Collections;
using UI;
using UnityEngine;
using Utilits;

/// <summary>
/// The dialog at the end of a level: a title, the chapter and level, the stars won and the restart
/// and continue buttons. It follows the interstitial when one plays.
/// </summary>
public class GameOverDialog : MonoBehaviour
{
    /// <summary>
    /// A dialog waiting to be shown.
    /// </summary>
    public class Dialog
    {
        private Action show;

        public Dialog(Action show)
        {
            this.show = show;
        }

        public void Show()
        {
            show();
        }
    }

    /// <summary>
    /// The length of AnimatableObject's fade.
    /// </summary>
    private const float hideDuration = 0.8f;

    [SerializeField] private GameObject container;
    [SerializeField] private LocalizedTextMesh title;
    [SerializeField] private TextMesh levelText;
    [SerializeField] private SpriteRenderer[] stars;

    private Button3D[] buttons = new Button3D[0];
    private Coroutine starsAnimation;

    /// <summary>
    /// Waits for the camera move of the level end, then for the interstitial to close.
    /// </summary>
    public void ShowAdThenDialog(Dialog dialog)
    {
        StartCoroutine(ShowAfterAd(dialog));
    }

    private IEnumerator ShowAfterAd(Dialog dialog)
    {
        // Read before the first yield: a win moves the current chapter on right after this call.
        float delay = Style.Instance.style.dialogDelay;
        if (LevelLoader.Instance.IsTheFinalOfAChapter)
            delay *= 3;

        yield return new WaitForSeconds(delay);

        while (AdManager.Instance.IsInterstitialShowing)
            yield return null;

        dialog.Show();
    }

    /// <summary>
    /// state is a LevelStateEnum: Passed shows no stars, OneStar to ThreeStars one to three.
    /// </summary>
    public void ShowWinDialog(int chapter, int level, int state)
    {
        int starsCount = Mathf.Max(0, state - (int)LevelStateEnum.Passed);
        Show("LevelComplete", chapter, level, starsCount);

        if (starsCount > 0)
            starsAnimation = StartCoroutine(LightStars(starsCount));
    }

    public void ShowLooseDialog(int chapter, int level)
    {
        Show("LevelFailed", chapter, level, 0);
    }

    public void Hide()
    {
        foreach (Button3D button in buttons)
            button.clickable = false;

        if (starsAnimation != null)
            StopCoroutine(starsAnimation);

        AnimUtils.Instance.StartHide(container.transform);
        StartCoroutine(DeactivateAfterHide());
    }

    /// <summary>
    /// Stars not won stay grey; all are hidden when there is none to win.
    /// </summary>
    private void Show(string titleKey, int chapter, int level, int starsCount)
    {
        container.SetActive(true);
        title.ChangeText(titleKey);
        levelText.text = (chapter + 1) + " - " + (level + 1);

        foreach (SpriteRenderer star in stars)
        {
            star.gameObject.SetActive(starsCount > 0);
            star.color = Style.Instance.style.button3DDisabled;
        }

        buttons = container.GetComponentsInChildren<Button3D>();
        foreach (Button3D button in buttons)
            button.clickable = true;

        AnimUtils.Instance.StartShow(container.transform);
    }

    private IEnumerator LightStars(int count)
    {
        AudioClipEnum[] sounds = { AudioClipEnum.FirstStar, AudioClipEnum.SecondStar, AudioClipEnum.ThirdStar };

        for (int i = 0; i < count; i++)
        {
            yield return new WaitForSeconds(Style.Instance.style.dialogDelay);
            stars[i].color = Style.Instance.style.button3DNormal;
            SoundManager.Instance.PlaySound(sounds[i]);
        }
    }

    private IEnumerator DeactivateAfterHide()
    {
        yield return new WaitForSeconds(hideDuration);
        container.SetActive(false);
    }
}
