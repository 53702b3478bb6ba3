/*
 * Shows the no-ads button once any unlock has been recorded. It then shifts this row of buttons
 * 0.9 units right when only cloud saves is shown, or left when only no-ads is shown. With both or
 * neither shown, the row stays put.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class MenuButtons : MonoBehaviour
{
	[SerializeField] private GameObject cloudSaves;
	[SerializeField] private GameObject sound;
	[SerializeField] private GameObject rate;
	[SerializeField] private GameObject noAds;

	private void Start()
	{
		if (SaveManager.Instance && SaveManager.Instance.unlockType == UnlockType.Advertises || SaveManager.Instance && SaveManager.Instance.unlockType == UnlockType.Purchase)
		{
			noAds.SetActive(true);
			noAds.GetComponent<SpriteRenderer>().enabled = true;
			noAds.GetComponent<Collider>().enabled = true;
		}

		if (cloudSaves.activeInHierarchy && !noAds.activeInHierarchy)
		{
			transform.Translate(0.9f, 0f, 0f);
		}
		else if (!cloudSaves.activeInHierarchy && noAds.activeInHierarchy)
		{
			transform.Translate(-0.9f, 0f, 0f);
		}
	}
}
