/*
 * Counts a round down from the spawner's roundDuration and shows it in this object's text. Below
 * the red threshold it also drives the level's end-time text, bouncing it on each whole second. At
 * zero it shows "ROUND n CLEARED" and triggers the win once; the won flag then stops all updates.
 */
using UnityEngine;
using TMPro;

public class ArenaTimer : MonoBehaviour {

    TextMeshProUGUI text;

    float time;
    bool won;
    int lastTimeSec;
    int redTime;

    void Start() {
        text = GetComponent<TextMeshProUGUI>();
        var spawner = FindObjectOfType<ArenaSpawner>();
        time = spawner.arenaVars.roundDuration;
        redTime = spawner.arenaVars.redTimerStart;
        lastTimeSec = (int)time;
    }


    void Update() {
        if (won)
            return;
        // Taken before subtracting, to detect the frame that crosses the threshold. With redTime
        // 5, going from 6.01 to 5.99 shows "5" and activates the text.
        var cond1 = ((int)time >= redTime + 1);
        time -= Time.deltaTime;
        if (cond1 && (int)time < redTime + 1) {
            GameManager.Instance.levelManager.currentLevel.inGameUiManager.endTimeTextArena.text =
                    redTime.ToString();
            GameManager.Instance.levelManager.currentLevel.inGameUiManager.endTimeTextArena.gameObject.SetActive(true);
        } else if ((int)time < redTime + 1 && (int)time != (int)(time + Time.deltaTime)) {
            GameManager.Instance.levelManager.currentLevel.inGameUiManager.endTimeTextArena.text =
                    ((int)time).ToString();
            GameManager.Instance.levelManager.currentLevel.inGameUiManager.endTimeTextArena.GetComponent<Animator>().SetTrigger("Bounce");
        }
        lastTimeSec = (int)time;
        // Clamped so the display reads zero rather than a negative value.
        if (time <= 0) {
            time = 0;

            GameManager.Instance.levelManager.currentLevel.inGameUiManager.endTimeTextArena.text =
                    "ROUND " + GameManager.Instance.arenaState.roundNb + " CLEARED";
            GameManager.Instance.levelManager.currentLevel.inGameUiManager.endTimeTextArena.GetComponent<Animator>().SetTrigger("Bounce");

            Win();
        }
        UpdateUI();
    }
    void Win() {
        won = true;
        CopterLifeController copterLifeController = FindObjectOfType<CopterLifeController>();
        if (copterLifeController != null) {
            copterLifeController.win(false);
        }
    }

    /// <summary>
    /// Shows 75.4 as "01:15" and 9.5 as "9.500".
    /// </summary>
    void UpdateUI() {
        string timeString = string.Empty;
        if (time >= 10) {
            int min = (int)(time / 60);
            int sec = (int)time % 60;
            if (min < 10)
                timeString += "0";
            timeString += min;
            timeString += ":";
            if (sec < 10)
                timeString += "0";
            timeString += sec;
        } else {
            timeString += time.ToString("f3");
        }

        text.text = timeString;
    }


}
