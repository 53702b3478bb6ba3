/*
 * On Start, plays the snow particles when the season is Winter or Christmas; reading Season may
 * determine it first.
 */
using UnityEngine;

public class SnowController : MonoBehaviour
{
    [SerializeField] private ParticleSystem snow;

    void Start()
    {
        if (SeasonsManager.Instance.Season == Seasons.Winter ||
            SeasonsManager.Instance.Season == Seasons.Christmas)
        {
            snow.Play();
        }
    }
}
