/*
 * Applies the level's mode rule and decides between a win and a loss. At Start it reads the mode
 * and limits from the level's features and subscribes to rotation, water fall and exit events.
 * Simple mode wins as soon as the exit is found while no water animation is running. Limited steps
 * and limited water start polling coroutines when the sky clears, or at once for water in the
 * generation room. It raises tick events with the remaining counts, a game-over event and a win
 * event. It also turns the remaining count into a star rating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameModeManager : MonoBehaviour {

    public delegate void GameOverDelegate();

    /// <summary>
    /// Parameters are the starting limit followed by the count remaining; WaterTickDelegate uses
    /// the same order.
    /// </summary>
    public delegate void StepTickDelegate(int max, int count);

    public delegate void WaterTickDelegate(int max, int count);

    public delegate void WinGameDeleagete(GameModesEnum gameMode);

    public event GameOverDelegate GameOverEvent;

    public event StepTickDelegate StepTickEvent;

    public event WaterTickDelegate WaterTickEvent;

    public event WinGameDeleagete WinGameEvent;

    /// <summary>
    /// Overwritten at Start with the mode from the level's features.
    /// </summary>
    public GameModesEnum GameMode;

    [SerializeField]
    private GameOverDialog gameOverDialog;

    /// <summary>
    /// Steps remaining; lowered by one for each finished rotation, and only in LimitedSteps.
    /// </summary>
    [SerializeField]
    private int StepsCounter;

    /// <summary>
    /// Water remaining; lowered by one on each WaterTimer tick while any water fall is on.
    /// </summary>
    [SerializeField]
    private int WaterCounter;

    /// <summary>
    /// Seconds between WaterTimer ticks.
    /// </summary>
    [SerializeField]
    private float waterDrainSpeed = 0.5f;

    /// <summary>
    /// Starting limits, kept for restarts and star ratings; both stay 1 until Start reads the
    /// level.
    /// </summary>
    private int stepsCounterMax = 1;

    private int waterCounterMax = 1;

    /// <summary>
    /// The number of water falls currently on. Only zero versus positive matters, so two falls
    /// drain at the same rate as one.
    /// </summary>
    private int waterMultiplier = 0;

    private Coroutine WaterTickCoroutine;
    private Coroutine StepsModeFinishChecker;

    private bool exitFound = false;

    /// <summary>
    /// Returns the remaining count, not the starting limit: steps in LimitedSteps, water in every
    /// other mode.
    /// </summary>
    public int GetMax()
    {
        return GameMode == GameModesEnum.LimitedSteps ? StepsCounter : WaterCounter;
    }


    private void Start()
    {
        ConnectionManager.Instance.FinishRotateEvent += OnFinishRotate;
        ConnectionManager.Instance.WaterFallTurnedOnEvent += OnWaterFallTurnedOn;
        ConnectionManager.Instance.WaterFallTurnOffEvent += OnWaterFallTurnOff;
        ConnectionManager.Instance.ExitFoundEvent += OnExitFound;
        ConnectionManager.Instance.ExitLostEvent += OnExitLost;
        if(SceneController.Instance != null)
            SceneController.Instance.cameraMan.clouds.SkyBecomeClear += OnSkyBecomeClear;

        // Outside the generation room the level comes from LevelLoader; inside it, the level comes
        // from the board.
        if (!GameManager.Instance.IsGenerationRoom)
        {
            GameMode = LevelLoader.Instance.Level.LevelFeatures.GameMode;
            StepsCounter = stepsCounterMax = LevelLoader.Instance.Level.LevelFeatures.StepsNum;
            WaterCounter = waterCounterMax = LevelLoader.Instance.Level.LevelFeatures.WaterNum;
        }
        else
        {
            GameMode = BoardManager.Instance.level.LevelFeatures.GameMode;
            StepsCounter = stepsCounterMax = BoardManager.Instance.level.LevelFeatures.StepsNum;
            WaterCounter = waterCounterMax = BoardManager.Instance.level.LevelFeatures.WaterNum;
        }

        // In the generation room the water timer starts at once; otherwise it waits for
        // OnSkyBecomeClear.
        if (GameManager.Instance.IsGenerationRoom && GameMode == GameModesEnum.LimitedWater)
        {
            WaterTickCoroutine = StartCoroutine(WaterTimer());
        }
    }

    private void OnSkyBecomeClear()
    {
        switch (GameMode)
        {
            case GameModesEnum.LimitedSteps:
                StepsModeFinishChecker = StartCoroutine(StepsFinishCheck());
                break;

            case GameModesEnum.LimitedWater:
                WaterTickCoroutine = StartCoroutine(WaterTimer());
                break;
        }
    }

    private void OnDisable()
    {
        if (ConnectionManager.Instance != null)
        {
            ConnectionManager.Instance.FinishRotateEvent -= OnFinishRotate;
            ConnectionManager.Instance.WaterFallTurnedOnEvent -= OnWaterFallTurnedOn;
            ConnectionManager.Instance.WaterFallTurnOffEvent -= OnWaterFallTurnOff;
            ConnectionManager.Instance.ExitFoundEvent -= OnExitFound;
            ConnectionManager.Instance.ExitLostEvent -= OnExitLost;
        }

        if (SceneController.Instance != null)
            SceneController.Instance.cameraMan.clouds.SkyBecomeClear -= OnSkyBecomeClear;
    }

    private void OnExitLost()
    {
        exitFound = false;
    }

    /// <summary>
    /// Checks once per frame. Both win branches need the exit found and no water fall on, and
    /// either no HasTeeAq or no running water animation. They are tested before the loss, so if
    /// both hold in the same frame the player wins.
    /// </summary>
    IEnumerator StepsFinishCheck()
    {
        while (true)
        {
            yield return null;

            if (!ConnectionManager.Instance.HasTeeAq && waterMultiplier == 0 && exitFound)
            {
                WinGameEvent(GameMode);
                StopCoroutine(StepsModeFinishChecker);
                break;
            }
            else if (waterMultiplier == 0 && ConnectionManager.Instance.waterAnimsCounter == 0 && exitFound)
            {
                WinGameEvent(GameMode);
                StopCoroutine(StepsModeFinishChecker);
                break;
            }
            else if (ConnectionManager.Instance.waterAnimsCounter == 0 && StepsCounter <= 0)
            {
                if (GameOverEvent != null)
                    GameOverEvent();
                break;
            }
        }
    }


    /// <summary>
    /// For example, WaterNum 20 at 0.5 seconds per tick gives 10 seconds of flowing water. No tick
    /// event is raised while the water is off.
    /// </summary>
    private IEnumerator WaterTimer()
    {
        while (true)
        {
            yield return new WaitForSeconds(waterDrainSpeed);

            if (waterMultiplier > 0)
                WaterCounter--;

            if (WaterTickEvent != null && waterMultiplier != 0)
                WaterTickEvent(waterCounterMax, WaterCounter);

            if (waterMultiplier == 0 && ConnectionManager.Instance.waterAnimsCounter == 0 && exitFound)
            {
                WinGameEvent(GameMode);
                StopCoroutine(WaterTickCoroutine);
                break;
            }
            else if (WaterCounter <= 0)
            {
                if (GameOverEvent != null)
                    GameOverEvent();
                ConnectionManager.Instance.DrainAllWater();
                break;
            }
        }
    }

    private void OnExitFound()
    {
        exitFound = true;

        switch (GameMode)
        {
            case GameModesEnum.Simple:
                // Simple mode wins only if no water animation is running at the moment the exit is
                // found.
                if (ConnectionManager.Instance.waterAnimsCounter == 0)
                {
                    WinGameEvent(GameMode);
                }
                break;

            case GameModesEnum.LimitedSteps:
                break;

            case GameModesEnum.LimitedWater:
                break;
        }
    }

    /// <summary>
    /// Simple mode always yields Passed; the limited modes are rated in CalculateStars.
    /// </summary>
    public LevelStateEnum GetLevelState()
    {
        LevelStateEnum state = LevelStateEnum.Passed;

        switch (GameMode)
        {
            case GameModesEnum.LimitedSteps:
                state = CalculateStars(StepsCounter, stepsCounterMax, GameMode);
                break;

            case GameModesEnum.LimitedWater:
                state = CalculateStars(WaterCounter, waterCounterMax, GameMode);
                break;
        }

        return state;
    }

    private LevelStateEnum CalculateStars(int attemptsCount, int max, GameModesEnum gameMode)
    {
        LevelStateEnum state = LevelStateEnum.OneStar;

        switch (gameMode)
        {
            case GameModesEnum.LimitedSteps:
                // Steps remaining: 0 to 3 gives one star, 4 to 6 gives two and 7 or more gives
                // three. A negative count keeps the OneStar default.
                if (attemptsCount >= 0 && attemptsCount <= 3)
                    state = LevelStateEnum.OneStar;
                if (attemptsCount >= 4 && attemptsCount <= 6)
                    state = LevelStateEnum.TwoStars;
                if (attemptsCount >= 7)
                    state = LevelStateEnum.ThreeStars;
                break;

            case GameModesEnum.LimitedWater:
                // Share of water left, for example 8 of 20 is 0.4 and gives three stars, 5 of 20
                // is 0.25 and gives two, and 3 of 20 gives one.
                float percentage = (float)attemptsCount / max;
                if (percentage >= 0.4)
                    state = LevelStateEnum.ThreeStars;
                else if(percentage >= 0.2 && percentage < 0.4)
                    state = LevelStateEnum.TwoStars;
                else
                    state = LevelStateEnum.OneStar;
                break;
        }

        return state;
    }


    private void OnWaterFallTurnedOn()
    {
        // Turning on a fall with no water left in LimitedWater ends the game, and that fall is not
        // counted.
        if (GameMode == GameModesEnum.LimitedWater && WaterCounter == 0)
        {
            if (GameOverEvent != null)
                GameOverEvent();
            return;
        }
        waterMultiplier++;
        if (!GameManager.Instance.IsGenerationRoom)
            SoundManager.Instance.PlaySound(AudioClipEnum.WaterFallIn);
    }

    private void OnWaterFallTurnOff()
    {
        waterMultiplier--;
        if (waterMultiplier == 0 && !GameManager.Instance.IsGenerationRoom)
            SoundManager.Instance.PlaySound(AudioClipEnum.WaterFallOut);
    }

    private void OnFinishRotate()
    {
        if (GameMode == GameModesEnum.LimitedSteps)
        {
            StepsCounter--;

            if (StepTickEvent != null)
                StepTickEvent(stepsCounterMax, StepsCounter);
        }
    }

    public void OnRestart()
    {
        exitFound = false;

        // Tick listeners get the full limits so displays reset along with the counters below.
        if (GameMode == GameModesEnum.LimitedSteps && StepTickEvent != null)
            StepTickEvent(stepsCounterMax, stepsCounterMax);
        if (GameMode == GameModesEnum.LimitedWater && WaterTickEvent != null)
            WaterTickEvent(waterCounterMax, waterCounterMax);

        StepsCounter = stepsCounterMax;
        WaterCounter = waterCounterMax;
    }
}
