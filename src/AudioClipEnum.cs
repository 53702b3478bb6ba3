/// <summary>
/// Names the game's sounds: taps, water, music, clouds, winning and three stars.
/// </summary>
public enum AudioClipEnum
{
    AqueductTap,
    AqFinishRotate,
    WaterFallIn,
    WaterFallOut,
    WaterMill,
    WaterStreamIn,
    GameMusic,
    MenuMusic,
    CloudsIn,
    WinGame,
    FirstStar,
    SecondStar,
    ThirdStar
}
