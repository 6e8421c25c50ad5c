/*
 * Animates a loading label by adding one, two, then three dots to its original text and then
 * showing the bare text, each step after delay seconds, repeating while the object is enabled.
 */
using UnityEngine;
using PeldeLix.Module.Invoke;
using TMPro;

public class TextLoader : MonoBehaviour {
    public TMP_Text text;
    public float delay = 0.2f;

    private string initialText;
    private Sequence seq;

    void Awake() {
        // Awake runs before the first OnEnable, so the base text is captured before any dots are
        // added.
        initialText = text.text;
    }

    void OnEnable() {
        if (seq != null && seq.IsRunning) {
            // Stops a running cycle so that two sequences never update the label at once.
            seq.StopNow();
        }
        this.seq = Sequence.Create();
        seq.AddDelay(delay)
        .AddMethod(() => {
            this.text.text = initialText + ".";
        })
        .AddDelay(delay)
        .AddMethod(() => {
            this.text.text = initialText + "..";
        })
        .AddDelay(delay)
        .AddMethod(() => {
            this.text.text = initialText + "...";
        })
        .AddDelay(delay)
        .AddMethod(() => {
            // A full cycle lasts four delays, 0.8 seconds at the default.
            this.text.text = initialText;
        })
        .RunRepeat(int.MaxValue);
    }
    
    void OnDisable() {
        if (seq != null && seq.IsRunning) {
            seq.StopNow();
        }
    }
}
