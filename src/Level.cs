/*
 * Persists one level's progress in the data cache as a JSON object, and builds an in-memory
 * hardcore twin with its own save key for each normal level. Load must run before the fields are
 * read, because it fills them from the cache and builds the twin. Save and ToJSON write the same
 * fields back under the same key. unlockNextLevel moves progress forward through the level
 * manager's ordered list, and updateUI refreshes the matching menu button.
 */
using System.Collections.Generic;
using UnityEngine;
using PeldeLix.Module.Cache;
using PeldeLix.Module.Invoke;
using PeldeLix.Libs.JSON;

[CreateAssetMenu(menuName = "Level", order = 2)]
public class Level : ScriptableObject{
	/// <summary>
	/// Prefix of every save key: level 3 saves under SaveLevel_3 and its hardcore twin under
	/// SaveLevel_3_hardcore.
	/// </summary>
	static string saveKey = "SaveLevel_";
	public bool unlockedByDefault;
	public int number;
	public SceneField scene;
	public Level hardCoreLevel;
	public bool isHardCore;
	public bool isArena;
	[HideInInspector]
	public bool unlocked;
	[HideInInspector]
	public bool finished;
	[HideInInspector]
	public bool perfect;
	[HideInInspector]
	public int nbStars;
	[HideInInspector]
	public int bestScore;
	[HideInInspector]
	public bool enemiesStar;
	[HideInInspector]
	public bool lifeStar;
	[HideInInspector]
	public bool collectiblesStar;
	[HideInInspector]
	public int bestArenaRound;

	public void Load(){
		// Only a normal level without a twin builds one, so repeated Load calls reuse the same
		// twin; the twin's own Load runs one frame later through the sequence.
		if(!isArena && !isHardCore && hardCoreLevel==null){
			hardCoreLevel = CreateInstance<Level>();
			hardCoreLevel.number = number;
			hardCoreLevel.isHardCore = true;
			hardCoreLevel.unlockedByDefault = unlockedByDefault;
			hardCoreLevel.scene = scene;
			Sequence.Create()
			.AddFrameDelay()
			.AddMethod(hardCoreLevel.Load)
			.Run();
		}
		string key = saveKey + number + (isHardCore ? "_hardcore" : string.Empty);
		// A level that was never saved yields an empty object, so unlocked falls back to
		// unlockedByDefault and the other flags fall back to false.
		JSONObject json = DataCache.GetJSONObject(key) ?? new JSONObject();
		unlocked = json.Has("unlocked") ? json["unlocked"].AsBool : unlockedByDefault;
		finished = json.Has("finished") ? json["finished"].AsBool : false;
		perfect = json.Has("perfect") ? json["perfect"].AsBool : false;
		enemiesStar = json.Has("enemiesStar") ? json["enemiesStar"].AsBool : false;
		lifeStar = json.Has("lifeStar") ? json["lifeStar"].AsBool : false;
		collectiblesStar = json.Has("collectiblesStar") ? json["collectiblesStar"].AsBool : false;
		nbStars = json["nbStars"];
		bestScore =  json["bestScore"];
		bestArenaRound = json["bestArenaRound"];
	}

	public void Save(){
		string key = saveKey + number + (isHardCore ? "_hardcore" : string.Empty);
		DataCache.CacheJSONObject(ToJSON(),key);
	}

	public JSONObject ToJSON(){
		JSONObject json = new JSONObject();
		json["unlocked"] = new JSONBool(unlocked);
		json["finished"] = new JSONBool(finished);
		json["perfect"] = new JSONBool(perfect);
		json["nbStars"] = new JSONNumber(nbStars);
		json["bestScore"] = new JSONNumber(bestScore);
		json["enemiesStar"] = new JSONBool(enemiesStar);
		json["lifeStar"] = new JSONBool(lifeStar);
		json["collectiblesStar"] = new JSONBool(collectiblesStar);
		json["bestArenaRound"] = new JSONNumber(bestArenaRound);
		return json;
	}

	public void updateUI(){
		LevelManager lM = GameManager.Instance.levelManager;
		foreach (LevelUI lUI in lM.levelsUI)
		{
			if(lUI.level == this || lUI.level != null && lUI.level.hardCoreLevel==this){
				lUI.UpdateUI();
				return;
			}
		}
	}

	public void unlockNextLevel(bool unlockHardcore=false){
		List<Level> levels = GameManager.Instance.levelManager.levels;
		for (int i = 0; i < levels.Count; i++)
		{
			// Matches by number, not by reference, and needs a following entry, so the final level
			// unlocks nothing.
			if(levels[i].number == this.number && i<levels.Count-1){
				Level nextLevel = levels[i+1];
				if(unlockHardcore){
					// Uses the twin built by an earlier Load of the next level.
					nextLevel = nextLevel.hardCoreLevel;
				}
				// Reloads saved state first, so a level that is already unlocked is left untouched
				// and is not saved again.
				nextLevel.Load();
				if(nextLevel.unlocked == true){
					return;
				}
				nextLevel.unlocked = true;
				nextLevel.Save();
				nextLevel.updateUI();
			}
		}
	}

	public override string ToString()
	{
		return ToJSON().ToString();
	}
}
