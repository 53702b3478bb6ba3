/*
 * Pulses animObject's scale by multiplying the scale captured in Start by the shared Style curve.
 * Pulse stops any running pulse before starting a new one, so only one animation drives the
 * object.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class Indicator : MonoBehaviour
{
    protected Vector3 originalScale;
    protected IEnumerator animation;
    [SerializeField] protected Transform animObject;

    protected virtual void Start()
    {
        originalScale = animObject.localScale;
    }

    protected void Pulse()
    {
        StopOldAndStartNew();
    }

    protected void StopOldAndStartNew()
    {
        if (animation != null)
        {
            StopCoroutine(animation);
        }

        animation = PulseAnim();
        StartCoroutine(animation);
    }

    protected IEnumerator PulseAnim()
    {
        float progress = 0;

        while (progress < SingletonPattern<Style>.Instance.style.indicatorPulseDuration)
        {
            // Progress can overshoot on the last frame. With a duration of 0.5 and progress of
            // 0.52, the curve is evaluated at 1.04, and the scale then stays at that value.
            progress += Time.smoothDeltaTime;
            float animValue = SingletonPattern<Style>.Instance.style.indicatorPulseCurve.Evaluate(progress / SingletonPattern<Style>.Instance.style.indicatorPulseDuration);
            animObject.localScale = originalScale * (animValue);

            yield return null;
        }
    }
}
