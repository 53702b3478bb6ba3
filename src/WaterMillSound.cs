/*
 * Starts the looping water mill sound on Start, except in a generation room.
 */
using UnityEngine;

public class WaterMillSound : MonoBehaviour
{
    void Start()
    {
        if (!GameManager.Instance.IsGenerationRoom)
        {
            SoundManager.Instance.PlaySound(AudioClipEnum.WaterMill);
        }
    }
}
