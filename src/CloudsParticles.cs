/*
 * Controls the cloud particle system that hides scene changes. Emission rates are multiples of the
 * rate read in Start, and the lifetime multiplier is 3 for transitions and 6 for the sparse dialog
 * clouds. After StopParticles, a coroutine waits for the clouds to thin out and then raises
 * SkyBecomeClear. Subscribes to the restart event while enabled.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// The controlling class  for the particles that hide the scene changes
/// </summary>
public class CloudsParticles : MonoBehaviour
{
    public delegate void SkyBecomeClearDelegate();
    public event SkyBecomeClearDelegate SkyBecomeClear;

    private ParticleSystem ps;
    private float stockEmissionRate;
    private IEnumerator waitForClearSky;

    void Start()
    {
        ps = GetComponent<ParticleSystem>();

        stockEmissionRate = ps.emission.rateOverTimeMultiplier;
    }

    void OnEnable()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.RestartEvent += OnRestart;
    }

    void OnDisable()
    {
        if (GameManager.Instance != null)
            GameManager.Instance.RestartEvent -= OnRestart;
    }

    public void StartParticles()
    {
        // The cloud sound is skipped on the game's first start.
        if (!SaveManager.Instance.FirstStart)
        {
            SoundManager.Instance.PlaySound(AudioClipEnum.CloudsIn);
        }

        AdjustForTransition();
        StartParticles(1f);
    }

    public void StartParticles(float emissionRate)
    {
        var emission = ps.emission;

        emission.enabled = true;
        // The argument scales the stock rate, so 0.2 gives a fifth of the normal density.
        emission.rateOverTimeMultiplier = stockEmissionRate * emissionRate;

        ps.Play();
    }

    public void StopParticles()
    {
        var emission = ps.emission;

        emission.enabled = false;
        ps.Stop();

        if (waitForClearSky != null)
        {
            StopCoroutine(waitForClearSky);
        }

        // Any earlier wait is cancelled first, and the coroutine starts only when the object is
        // active.
        waitForClearSky = WaitForClearSky();

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(waitForClearSky);
        }
    }

    public IEnumerator StartParticlesForDialog(float delay)
    {
        yield return new WaitForSeconds(delay);
        var main = ps.main;
        main.startLifetimeMultiplier = 6f;
        StartParticles(.2f);
    }

    public void AdjustForTransition()
    {
        var main = ps.main;
        main.startLifetimeMultiplier = 3f;
    }

    IEnumerator WaitForClearSky()
    {
        // The sky counts as clear once 80 or fewer particles remain.
        while (ps.particleCount > 80)
        {
            yield return null;
        }

        SkyIsClear();
    }

    private void SkyIsClear()
    {
        if (SkyBecomeClear != null)
        {
            SkyBecomeClear();
        }
    }

    private void OnRestart()
    {
        AdjustForTransition();
        StartParticles();
        // Invoke finds the method by name, so renaming StopParticles breaks this one-second
        // delayed stop.
        Invoke("StopParticles", 1f);
    }
}
