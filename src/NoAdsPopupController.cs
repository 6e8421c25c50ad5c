using UnityEngine;

/// <summary>
/// The popup that offers the no-ads purchase.
/// </summary>
public class NoAdsPopupController : MonoBehaviour
{
}
