// Stand-in for Unity UI Extensions' HorizontalScrollSnap, which no registry serves: a row of pages
// (ChildObjects) of which one shows at a time; the previous and next buttons page through them.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public GameObject PrevButton;
        public GameObject NextButton;
        public GameObject[] ChildObjects = new GameObject[0];
        public int StartingScreen;
        public bool JumpOnEnable;
        public int _currentPage;
        /// <summary>Raised whenever the page changes.</summary>
        public UnityEvent OnSelectionPageChangedEvent = new UnityEvent();

        void Awake()
        {
            _currentPage = StartingScreen;
            if (PrevButton != null) PrevButton.GetComponent<Button>().onClick.AddListener(PreviousScreen);
            if (NextButton != null) NextButton.GetComponent<Button>().onClick.AddListener(NextScreen);
        }

        void OnEnable()
        {
            if (JumpOnEnable) GoToScreen(StartingScreen);
        }

        public void GoToScreen(int screenIndex)
        {
            int page = Mathf.Clamp(screenIndex, 0, Mathf.Max(0, ChildObjects.Length - 1));
            if (page == _currentPage) return;
            _currentPage = page;
            OnSelectionPageChangedEvent.Invoke();
        }

        public void NextScreen() { GoToScreen(_currentPage + 1); }
        public void PreviousScreen() { GoToScreen(_currentPage - 1); }
    }
}
