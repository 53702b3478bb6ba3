/*
 * Level-select button that shows one level's saved progress: its state picks the sprite, tint,
 * star overlay, clickability and whether the button pulses. SetSavedState or SetState store the
 * state, and UpdateState redraws it, stopping any pulse first so only Open levels keep pulsing.
 * Sprites come from per-level arrays in the shared Style, indexed by levelNumber. A full click on
 * a clickable button either asks LevelLoader to start chapterNumber/levelNumber or, in debug mode,
 * cycles through the states instead.
 */
using VoxelBusters.DesignPatterns;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuLevelButton : global::UI.Button3D
{
	public bool debug; //creates state changes for debug, not scene load
	private int debugCounter;
	public int chapterNumber;
	public int levelNumber;

	/// <summary>
	/// Not serialized, so every button starts Locked until a saved state is applied.
	/// </summary>
	[System.NonSerialized] public LevelStateEnum buttonState = LevelStateEnum.Locked;

	private SpriteRenderer starsRenderer;
	protected Vector3 originalScale;
	protected IEnumerator animation;

	public override void Awake()
	{
		base.Awake();
		// The star overlay is taken from the second child, so the prefab needs at least two
		// children. originalScale is the size the pulse scales from and returns to.
		starsRenderer = transform.GetChild(1).GetComponent<SpriteRenderer>();
		originalScale = transform.localScale;
	}

	public void SetSavedState(LevelStateEnum state)
	{
		switch (state)
		{
			case LevelStateEnum.Locked:
				SetState(state);
				break;
			case LevelStateEnum.Open:
				SetState(state);
				break;
			case LevelStateEnum.Passed:
				SetState(state);
				SetStars(0);
				break;
			case LevelStateEnum.OneStar:
				SetState(state);
				SetStars(1);
				break;
			case LevelStateEnum.TwoStars:
				SetState(state);
				SetStars(2);
				break;
			case LevelStateEnum.ThreeStars:
				SetState(state);
				SetStars(3);
				break;
		}
	}

	public void SetState(LevelStateEnum state)
	{
        buttonState = state;
		UpdateState();
    }

	public void SetStars(int count)
	{
		// Counts 1 to 3 pick starsSprites[0] to [2], and 0 clears the overlay; for example,
		// TwoStars shows starsSprites[1].
		if (count != 0) starsRenderer.sprite = Style.Instance.style.starsSprites[count - 1];
		else starsRenderer.sprite = null;
	}

	private void UpdateState()
	{
        // Stopping first resets the scale, so a button leaving Open does not stay mid-pulse.
        StopPulseAnimation();

        switch (buttonState)
		{
			case LevelStateEnum.Locked:
				clickable = false;
				normalRenderer.sprite = GetSprite(LevelStateEnum.Locked);
				normalRenderer.color = Style.Instance.style.button3DDisabled;
				SetStars(0);
				break;
			case LevelStateEnum.Open:
				clickable = true;
				normalRenderer.sprite = GetSprite(LevelStateEnum.Open);
				// The pressed sprite is the opposite look: open buttons press to the passed
				// sprite, and passed or starred ones press to the open sprite.
				pressedRenderer.sprite = GetSprite(LevelStateEnum.Passed);
				normalRenderer.color = Style.Instance.style.button3DNormal;
				SetStars(0);
				StartPulseAnimation();
				break;
			case LevelStateEnum.Passed:
				clickable = true;
				normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
				pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);
				normalRenderer.color = Style.Instance.style.button3DNormal;
				SetStars(0);
				break;
			case LevelStateEnum.OneStar:
				clickable = true;
				normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
				pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);
				normalRenderer.color = Style.Instance.style.button3DNormal;
				SetStars(1);
				break;
			case LevelStateEnum.TwoStars:
				clickable = true;
				normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
				pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);
				normalRenderer.color = Style.Instance.style.button3DNormal;
				SetStars(2);
				break;
			case LevelStateEnum.ThreeStars:
				clickable = true;
				normalRenderer.sprite = GetSprite(LevelStateEnum.Passed);
				pressedRenderer.sprite = GetSprite(LevelStateEnum.Open);
				normalRenderer.color = Style.Instance.style.button3DNormal;
				SetStars(3);
				break;
		}
	}

    private Sprite GetSprite(LevelStateEnum state)
    {
        // The bound is the locked array's length, but the same index is used for the normal and
        // passed arrays. Levels past it all get the last normal sprite.
        if (levelNumber < Style.Instance.style.levelsLockedSprites.Length)
        {
            switch (state)
            {
                case LevelStateEnum.Open:
                    return Style.Instance.style.levelsNormalSprites[levelNumber];
                case LevelStateEnum.Passed:
                    return Style.Instance.style.levelsPassedSprites[levelNumber];
                case LevelStateEnum.Locked:
                default:
                    return Style.Instance.style.levelsLockedSprites[levelNumber];
            }
        }

        return Style.Instance.style.levelsNormalSprites[Style.Instance.style.levelsNormalSprites.Length - 1];
    }

    // Press
    protected override void OnMouseDown()
	{
		if (clickable) base.OnMouseDown();
	}

	// Release
	protected override void OnMouseUp()
	{
		if (clickable) base.OnMouseUp();
	}

	// Mouse up as button
	protected override void OnMouseUpAsButton()
	{
		if (clickable)
		{
			StopPulseAnimation();

            if (debug)
			{
                // Steps through 1, 2, 3, 4, 0 on successive clicks, so the first debug click shows
                // Passed and the fifth returns to Open.
                debugCounter = ++debugCounter % 5;
                switch (debugCounter)
				{
					case 0:
                        SetState(LevelStateEnum.Open);
						break;
					case 1:
						SetState(LevelStateEnum.Passed);
						break;
					case 2:
						SetState(LevelStateEnum.OneStar);
						break;
					case 3:
						SetState(LevelStateEnum.TwoStars);
						break;
					case 4:
						SetState(LevelStateEnum.ThreeStars);
						break;
				}
			}
			else
			{
				clickable = false;  // to prevent double clicking
				LevelLoader.Instance.StartLevel(transform, chapterNumber, levelNumber);
			}

			base.OnMouseUp();
		}
	}

	#region Animations
	protected void StartPulseAnimation()
	{
		StopOldAndStartNew();
	}

	protected void StopPulseAnimation()
	{
		// StopCoroutine needs the same IEnumerator that was started, which is why it is kept in
		// animation.
		if (animation != null) StopCoroutine(animation);
		transform.localScale = originalScale;
    }

    protected void StopOldAndStartNew()
    {
        if (animation != null) StopCoroutine(animation);
        animation = PulseAnim();
        StartCoroutine(animation);
    }

	protected IEnumerator PulseAnim()
    {
        var progress = 0f;
        // One cycle lasts as long as the time of the curve's last key.
        var duration = Style.Instance.style.buttonPulseCurve.keys[Style.Instance.style.buttonPulseCurve.keys.Length - 1].time;
        while (progress < duration)
        {
            progress += Time.smoothDeltaTime;
            float animValue = Style.Instance.style.buttonPulseCurve.Evaluate(progress);
            transform.localScale = originalScale * animValue;

            // After each cycle the clock resets and the button holds for 2 seconds, so the loop
            // keeps pulsing until it is stopped.
            if (progress >= duration)
            {
                progress = 0f;
                yield return new WaitForSeconds(2f);
            }

            yield return null;
        }
    }
    #endregion
}
