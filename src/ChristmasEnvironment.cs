/*
 * Shows this object's children only in the Christmas season. Renderers are switched on and marked
 * static in that season and switched off otherwise, and every direct child then follows the same
 * rule.
 */
using UnityEngine;

public class ChristmasEnvironment : MonoBehaviour
{
    void Awake()
    {
        // Without includeInactive, this finds renderers only on objects that are already active.
        MeshRenderer[] meshs = GetComponentsInChildren<MeshRenderer>();

        for (int i = 0; i < meshs.Length; i++)
        {
            if (SeasonsManager.Instance.Season == Seasons.Christmas)
            {
                meshs[i].gameObject.SetActive(true);
                meshs[i].gameObject.isStatic = true;
            }
            else
            {
                meshs[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(SeasonsManager.Instance.Season == Seasons.Christmas);
        }
    }
}
