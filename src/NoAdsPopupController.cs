using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The offer of the no-ads purchase: shows its price once the store has loaded.
/// </summary>
public class NoAdsPopupController : MonoBehaviour
{
    public Text priceText;

    void OnEnable()
    {
        if (AdsManager.noAdsPrice != null)
            priceText.text = AdsManager.noAdsPrice;
    }
}
