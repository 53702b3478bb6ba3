/*
 * Sets the frame-rate target: 60 while active, dropping to 30 three seconds after the last Action,
 * and 60 with no drop after PermanentAction. Each loaded scene counts as an Action. Start needs
 * SceneController.Instance to exist.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class PowerManager : SingletonPattern<PowerManager>
{
    private IEnumerator delayBeforeIdle;
    
    #region Singleton
    private void Start()
	{
		SetFPS(60);
		SceneController.Instance.AfterSceneLoad += AfterSceneLoad;
	}

	private void AfterSceneLoad(string sceneName)
	{
		Action();
	}

    public void OnGameEnd()
    {
        PermanentAction();
    }
    #endregion

    public void Action()
	{
		SetFPS(60);

        // Restarting the countdown means each Action pushes the drop to idle another 3 seconds
        // away.
        if (delayBeforeIdle != null) StopCoroutine(delayBeforeIdle);
        delayBeforeIdle = DelayBeforeSetToIdle();
        StartCoroutine(delayBeforeIdle);
	}

    public void PermanentAction()
    {
        SetFPS(60);

        if (delayBeforeIdle != null) StopCoroutine(delayBeforeIdle);
    }

    public void Idle() {
		SetFPS(30);
	}

	public void DeepIdle()
	{
		SetFPS(15);
	}

	private IEnumerator DelayBeforeSetToIdle()
	{
		float delay = 3.0f;

		while (delay > 0.0f)
		{
			delay -= Time.deltaTime;
			yield return null;
		}

		Idle();
	}

	private void SetFPS(int fpsTarget)
	{
		Application.targetFrameRate = fpsTarget;
	}
}
