/*
 * Starts a level by list index or by reference, clearing the menus UI manager so that no loading
 * screen starts.
 */
using UnityEngine;


public class MenuSceneManager : MonoBehaviour{

	public void StartLevel(int i){
		StartLevel(GameManager.Instance.levelManager.levels[i]);
	}

	public void StartLevel(Level l){
		GameManager.Instance.menusUiManager = null;
		GameManager.Instance.levelManager.StartLevel(l);
	}
}
