/*
 * Dims and disables the snap scroll view's previous and next arrows at each end of the page range.
 * Start caches the arrow buttons and their child images. HandleArrows must be called again after
 * each page change to keep the arrows current.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

using UnityEngine.UI;

[RequireComponent(typeof(HorizontalScrollSnap))]
public class ScrollArrowHandler : MonoBehaviour {

	Button prevArrow;
	Button nextArrow;

	HorizontalScrollSnap scrollView;
	Image[] prevImgs;
	Image[] nextImgs;

	void Start() {
		scrollView = GetComponent<HorizontalScrollSnap>();
		prevArrow = scrollView.PrevButton.GetComponent<Button>();
		nextArrow = scrollView.NextButton.GetComponent<Button>();
		prevImgs = prevArrow.GetComponentsInChildren<Image>();
		nextImgs = nextArrow.GetComponentsInChildren<Image>();
		HandleArrows();
	}

	public void HandleArrows() {
		var page = scrollView._currentPage;

		{
			var prevShouldBeVisible = page > 0;
			var prevColor = Color.white;
			prevColor.a = !prevShouldBeVisible ? 0.75f : 1f;
			prevArrow.interactable = prevShouldBeVisible;
			foreach (var graphic in prevImgs) {
				graphic.color = prevColor;
			}
		}
		{
			// With 4 pages, page 3 is the last, so the next arrow is disabled and its images drop
			// to 0.75 alpha.
			var nextShouldBeVisible = page < scrollView.ChildObjects.Length - 1;
			var nextColor = Color.white;
			nextColor.a = !nextShouldBeVisible ? 0.75f : 1f;
			nextArrow.interactable = nextShouldBeVisible;
			foreach (var graphic in nextImgs) {
				graphic.color = nextColor;
			}
		}

	}
}
