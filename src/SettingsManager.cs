/*
 * Shows and hides the settings panel through the animator's Show flag, which is set on every
 * enable; GoToMenu hides the background and switches the game status to the main menu.
 */
using PeldeLix.Module.InputManager;
using UnityEngine;
using PeldeLix.Module.UserSettings;
using PeldeLix.Module.UserSettings.UITemplate;
using PeldeLix.Module.UserSettings.Sound;
using PeldeLix.Module.Invoke;

public class SettingsManager : MonoBehaviour{
	public Animator animator;
	public GameObject BG;

	void Awake(){
		BG.SetActive(false);
	}

	void OnEnable(){
		animator.SetBool("Show",true);
	}

	public void Hide(){
		animator.SetBool("Show",false);
	}

	public void GoToMenu(){
		BG.SetActive(false);
		GameManager.Instance.status = GameStatus.MainMenu;
	}	
}
