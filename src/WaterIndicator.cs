/*
 * Shows the remaining water as a bar that scales along z, in limited-water mode only. The starting
 * amount comes from the level in a generation room and from the mode manager otherwise.
 */
using UnityEngine;

/// <summary>
/// The display that shows how many water units the user can put in the face
/// </summary>
public class WaterIndicator : Indicator
{
    [SerializeField]
    private Transform waterIndicator;
    private Vector3 scale;
    private int prevTick;

    void Start()
    {
        base.Start();

        if (GameManager.Instance.gameModeManager.GameMode == GameModesEnum.LimitedWater)
        {
            scale = waterIndicator.localScale;

            int max = GameManager.Instance.IsGenerationRoom ? BoardManager.Instance.level.LevelFeatures.WaterNum : GameManager.Instance.gameModeManager.GetMax();

            WaterTick(max, max);
            GameManager.Instance.gameModeManager.WaterTickEvent += WaterTick;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void WaterTick(int max, int count)
    {
        if (max == count)
        {
            ResetCounter();
        }

        // Pulses only when the count is below the maximum and has changed since the last tick.
        if (max != count && count != prevTick)
        {
            Pulse();
        }

        prevTick = count;

        if (count >= 0)
        {
            // The bar is the fraction left: max 8 with count 6 gives 0.75. A negative count leaves
            // the bar as it was.
            scale.z = (float)count / max;
            waterIndicator.localScale = scale;
        }
    }

    private void ResetCounter()
    {
        scale.z = 1f;
    }
}
