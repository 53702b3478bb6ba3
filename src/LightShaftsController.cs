/*
 * Holds hooks for chapter and level moves; MoveToLevel calls the private StartEmission.
 */
using UnityEngine;

public class LightShaftsController : MonoBehaviour
{
    void Awake()
    {

    }

    public void OnMoveToChapter(int chapter)
    {
    }

    public void MoveToLevel(int chapter, int level)
    {
        StartEmission();
    }

    private void StartEmission()
    {
    }

    private void StopEmission()
    {
    }
}
