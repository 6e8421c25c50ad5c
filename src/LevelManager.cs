/*
 * Starts levels and arena rounds by loading their scene asynchronously and spawning the player's
 * copter at the scene's Spawn object, and keeps the selected game mode in the data cache. Each
 * arena entry point first updates the arena state, then goes through StartLevel with the arena
 * flag set. getLastUnlockedLevel walks the ordered level list to find how far the player has
 * progressed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PeldeLix.Module.Invoke;
using PeldeLix.Module.Notification;
using PeldeLix.Module.Cache;

public class LevelManager : MonoBehaviour{
	public CurrentLevel currentLevel = new CurrentLevel();

	public List<Level> levels;
	public List<LevelUI> levelsUI;
	public Level arenaLevel;
	public SceneField[] arenaScenes;
	private GameMode? _gameMode;
	private string gameModeKey ="SelectedGameModeKey";
	[HideInInspector]
	public bool inArena = true;

	public GameMode gameMode{
		get{ 
			// Read from the cache once and then kept; a missing value gives mode 0. The setter
			// writes through to the cache.
			if(_gameMode == null){
				_gameMode = (GameMode)DataCache.GetInt(gameModeKey,0);
			}
			return (GameMode)_gameMode;
		}
		set{
			_gameMode = value;
			DataCache.CacheValue((int)value, gameModeKey);
		}
	}

	public void StartArena(){
		StartArena(null);
	}

	public void StartArena(Action a){
		GameManager.Instance.arenaState.StartArena();
		StartLevel(arenaLevel,a,true);
	}

	public void ContinueArena(){
		ContinueArena(null);
	}

	public void ContinueArena(Action a){
		GameManager.Instance.arenaState.StartNextRound();
		StartLevel(arenaLevel,a,true);
	}

	public void ReplayArena(){
		ReplayArena(null);
	}

	public void ReplayArena(Action a){
		GameManager.Instance.arenaState.RoundReset();
		StartLevel(arenaLevel,a,true);
	}

	public void StartLevel(Level l,Action a = null,bool isArena = false){
		// A fresh object for each start, so nothing from the previous run carries over.
		currentLevel = new CurrentLevel();
		currentLevel.level = l;
		if(GameManager.Instance.menusUiManager!=null){
			GameManager.Instance.menusUiManager.StartLoading();
		}
		// A random arena scene is used only when the caller asks for arena and the level itself is
		// an arena level.
		inArena = isArena && l.isArena;
		SceneField scene =  inArena? arenaScenes.Random() : l.scene;
		GameManager.Instance.LoadYourAsyncScene(scene, () =>
		{
			Extensions.SetTimeScale(1f);
			GameManager.Instance.status = GameStatus.InGame;
			Vector3 position = GameObject.Find("Spawn").transform.position;
			currentLevel.currentCopter = Instantiate(GameManager.Instance.shopManager.playersItem.prefab, position, Quaternion.identity);
			foreach (Transform child in currentLevel.currentCopter.transform)
			{
				// Every child named HelicoSprite is checked, so with several the last one's
				// renderer is kept.
				if(child.name=="HelicoSprite"){
					currentLevel.currentCopterSpriteRenderer = child.gameObject.GetComponent<SpriteRenderer>();
				}
			}
			currentLevel.StartLevel(l);
			if (a!=null){
				a();
			}
			GameManager.Instance.analyticsManager.StartGame(l);
		});

	}

	public Level getLastUnlockedLevel(bool hardcore = false){
		// Loading a level builds its hardcore twin, which the menu may not have built yet.
		if(hardcore) levels.ForEach(level => level.Load());
		// Starts at index 1 and returns the entry before the first locked one: with levels 1 to 3
		// unlocked and 4 locked, that is level 3. If all are unlocked, the last level is returned.
		for (int i = 1; i < levels.Count; i++)
		{
			Level l = levels[i];
			if(hardcore){
				l = l.hardCoreLevel;
			}
			l.Load();
			if(!l.unlocked){
				return hardcore? levels[i-1].hardCoreLevel: levels[i-1];
			}
		}
		return hardcore? levels[levels.Count-1].hardCoreLevel: levels[levels.Count-1];
	}

	public int getNbUnlocked(){
		int nb = 0;
		foreach (Level level in levels)
		{
			// Counts normal levels only, using the flags left by their last Load or unlock.
			if(level.unlocked){
				nb++;
			}
		}
		return nb;
	}
}
