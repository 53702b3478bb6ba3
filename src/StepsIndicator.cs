/*
 * Shows the remaining steps in limited-steps mode and hides itself in any other mode. The starting
 * count comes from the level in a generation room and from the mode manager otherwise.
 */
using UnityEngine;

/// <summary>
/// The display that shows how many steps the user can do
/// </summary>
public class StepsIndicator : Indicator
{
    [SerializeField]
    private TextMesh counter;

    void Start()
    {
        base.Start();

        if (GameManager.Instance.gameModeManager.GameMode == GameModesEnum.LimitedSteps)
        {
            int max = GameManager.Instance.IsGenerationRoom ? BoardManager.Instance.level.LevelFeatures.StepsNum : GameManager.Instance.gameModeManager.GetMax();

            StepTick(max, max);
            GameManager.Instance.gameModeManager.StepTickEvent += StepTick;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void StepTick(int max, int count)
    {
        if (max == count)
        {
            ResetCounter();
        }

        // Pulses on every tick below the maximum; negative counts display as 0, so max 10 with
        // count -1 shows "0".
        if (max != count)
        {
            Pulse();
        }

        if (count < 0)
        {
            count = 0;
        }

        counter.text = count.ToString();
    }

    private void ResetCounter()
    {
    }
}
