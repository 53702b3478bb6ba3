/*
 * Builds the row of unlock buttons and applies the one chosen. Initialize spawns buttonsCount
 * purchase buttons side by side, labels them with store prices or placeholders, and centres the
 * row. With unlockForFree, one extra button is added last as the ads unlock. A click calls back
 * into UnlockAllChapters, which hides the panel and records the unlock type.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Utilits;
using VoxelBusters.DesignPatterns;

public class UnlockButtons : MonoBehaviour
{
	public bool unlockForFree;

	[SerializeField] public Chapters chaptersScript;
	[SerializeField] private Buttons.NoAdsButton noAdsButton;

	[SerializeField] private UnlockPurchaseButton payButtonPrefab;
	[SerializeField] private Transform payButtonContainer;
	[SerializeField] private LocalizedTextMesh unlockDescription;
	[SerializeField] private LocalizedTextMesh title;

    // dynamic
    public int buttonsCount = 4; // 3 pay + 1 ads
	[SerializeField] private float spaceBetweenButtons = 0.75f;

	private void Start()
	{
		Initialize();
	}

	private void Initialize()
	{
		UnlockPurchaseButton pay;
		var spawnpoint = Vector3.zero;

		// The extra button takes the last index, which IsAdsUnlockButton treats as the ads unlock.
		if (unlockForFree) buttonsCount += 1;

		// A purchase unlock switches to the C price set and a donation title.
		var isCompetence = SaveManager.Instance.unlockType == UnlockType.Purchase;

		var prices = isCompetence ? PurchaseManager.Instance.pricesC : PurchaseManager.Instance.pricesNC;
		var currency = isCompetence ? PurchaseManager.Instance.currencyC : PurchaseManager.Instance.currencyNC;
		var readyState = PurchaseManager.Instance.IsInitialized();

		if (isCompetence)
		{
			unlockDescription.gameObject.SetActive(false);
			title.ChangeText("Donation");
		}

		for (var i = 0; i < buttonsCount; i++)
		{
			spawnpoint.x = i * spaceBetweenButtons;

			pay = (UnlockPurchaseButton) Instantiate(payButtonPrefab, payButtonContainer.position + spawnpoint,
				payButtonPrefab.transform.rotation,
				payButtonContainer);

			// Placeholder prices are used until the store is initialized and has a price at this
			// index; the ads button shows 0.
			var pr = IsAdsUnlockButton(i) ? "0" : PurchaseManager.Instance.dummyNCPrices[i];

			if (readyState && prices != null && i < prices.Length)
			{
				pr = prices[i];
			}

			pay.SetPurchaseData(i, pr, currency, isCompetence);
			pay.unlockButtonsScript = this;

		}

        // Centres the row: 4 buttons at 0.75 spacing span 0 to 2.25, so the container shifts by
        // -1.125.
        var spawnOffset = -(spaceBetweenButtons * (buttonsCount - 1)) / 2;
		payButtonContainer.Translate(spawnOffset, 0.0f, 0.0f);
	}

	public bool IsAdsUnlockButton(int buttonIndex)
	{
        return unlockForFree && buttonIndex == (buttonsCount - 1);
	}

	public void UnlockAllChapters(int purchaseNumber)
	{
		bool isAds = IsAdsUnlockButton(purchaseNumber);

		var type = isAds ? UnlockType.Advertises : UnlockType.Purchase;

		unlockDescription.ChangeText(isAds ? "OK" : "Thanks");

		HideUnlockContainer();

		// Only the first unlock opens all chapters. Any later click is recorded as a purchase,
		// moves the camera and hides the no-ads button.
		if (SaveManager.Instance.unlockType == UnlockType.None)
		{
			chaptersScript.UnlockAllChapters(type);

			if (noAdsButton != null && type == UnlockType.Advertises)
			{
				noAdsButton.gameObject.SetActive(true);
				noAdsButton.Enable();
			}
		}
		else
		{
			SaveManager.Instance.unlockType = UnlockType.Purchase;

			Camera.main.GetComponent<CameraMan>().TranslateToNoAdsButtons(false);

			if (noAdsButton != null)
				noAdsButton.gameObject.SetActive(false);
		}
	}

	public void HideUnlockContainer()
	{
		// Colliders are disabled before the hide animation so the buttons cannot be clicked while
		// it plays.
		var colliders = GetComponentsInChildren<Collider>();

		foreach (var collider in colliders)
		{
			collider.enabled = false;
		}
	
        AnimUtils.Instance.StartHide(transform);
	}

	public void ShowUnlockContainer()
	{
		// Activated first because GetComponentsInChildren without includeInactive skips inactive
		// objects.
		gameObject.SetActive(true);

		var colliders = GetComponentsInChildren<Collider>();

		foreach (var collider in colliders)
		{
			collider.enabled = true;
		}

		AnimUtils.Instance.StartShow(transform);
    }

    #region EventHandlers
    void OnPurchaseConsumable(PurchaseEventArgs args)
    {
        unlockDescription.gameObject.SetActive(true);
        unlockDescription.ChangeText("Thanks");
    }
    #endregion

    #region MonoBehavior

    private void OnEnable()
    {
        PurchaseManager.Instance.OnPurchaseConsumable += OnPurchaseConsumable;
    }

    private void OnDisable()
    {
        PurchaseManager.Instance.OnPurchaseConsumable -= OnPurchaseConsumable;
    }

    #endregion
}
