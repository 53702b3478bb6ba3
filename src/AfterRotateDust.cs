using System.Collections;
using UnityEngine;

/// <summary>
/// A short puff of dust particles at a piece that has just finished turning.
/// </summary>
public class AfterRotateDust : MonoBehaviour
{
    [SerializeField]
    private float dustDuration = 0.2f;

    private ParticleSystem ps;
    private Coroutine puff;

    void Awake()
    {
        ps = GetComponent<ParticleSystem>();
    }

    public void OnRotateFinish(Shape shape)
    {
        transform.position = shape.transform.position;

        if (puff != null)
        {
            StopCoroutine(puff);
        }

        puff = StartCoroutine(Puff());
    }

    private IEnumerator Puff()
    {
        ps.Play();
        yield return new WaitForSeconds(dustDuration);
        ps.Stop();
    }
}
