using UnityEngine;

/// <summary>
/// A button of the unlock row: pay (unlock, or donation once chapters were bought) or watch the ad.
/// </summary>
public class UnlockPurchaseButton : UI.Button3D
{
    public UnlockButtons unlockButtonsScript;

    [SerializeField] private TextMesh priceText;
    [SerializeField] private TextMesh currencyText;

    private int index;
    private bool isConsumable;

    public void SetPurchaseData(int index, string price, string currency, bool isConsumable)
    {
        this.index = index;
        this.isConsumable = isConsumable;
        priceText.text = price;
        currencyText.text = currency;
    }

    // Mouse up as button
    protected override void OnMouseUpAsButton()
    {
        if (!clickable)
            return;

        if (unlockButtonsScript.IsAdsUnlockButton(index))
            AdManager.Instance.ShowRewardedAd(OnUnlockPaid);
        else
            PurchaseManager.Instance.Buy(index, isConsumable, OnUnlockPaid);
    }

    private void OnUnlockPaid()
    {
        unlockButtonsScript.UnlockAllChapters(index);
    }
}
