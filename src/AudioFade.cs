/// <summary>
/// The two directions of an audio fade: in or out.
/// </summary>
public enum AudioFade
{
    FadeIn,
    FadeOut
}
