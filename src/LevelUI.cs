/*
 * Drives one level button in the level menu and shows the normal or hardcore version of its level
 * according to the saved game mode. Each instance adds itself to the level manager's levelsUI list
 * on Awake and removes itself on destroy, which is how Level.updateUI finds it. UpdateUI reloads
 * the level's saved state and chooses the label, star colors, button state and sprite. Awake shows
 * only the image holder for the current mode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelUI : MonoBehaviour{
	[Header("Level")]
	public Level level;
	[Header("UI Sprites")]
    public Sprite lockedSprite;
    public Sprite unlockedSprite;
    public Sprite finishedSprite;
    public Sprite OneStarSprite;
    public Sprite TwoStarsSprite;
    public Sprite perfectSprite;
    [Header("UI Sprites Hardcore")]
    public Sprite lockedSpriteHardcore;
    public Sprite unlockedSpriteHardcore;
    public Sprite finishedSpriteHardcore;
    public Sprite OneStarSpriteHardcore;
    public Sprite TwoStarsSpriteHardcore;
    public Sprite perfectSpriteHardcore;
	[Header("UI References")]
	public Text nameText;
	public List<Image> stars;
	public Image imgHolder;
	public Image imgHolderHardcore;
	public Animator animator;
	public Button button;
	[Header("Stars Color")]
	public Color completedStarImg;
	public Color notCompletedStarImg;
	private int nameTextsize;
	private Button hardcoreButton;

	void Awake(){
		hardcoreButton = imgHolderHardcore.GetComponent<Button>();
		nameTextsize = nameText.fontSize;
		GameManager.Instance.levelManager.levelsUI.Add(this);
		UpdateUI();
		GameMode gameMode = GameManager.Instance.levelManager.gameMode;
		Color c = imgHolder.color;
		// Both holders keep their sprites; alpha alone decides which one is visible, 1 for the
		// current mode and 0 for the other.
		c.a = gameMode == GameMode.Normal ? 1 : 0;
		imgHolder.color = c;
		c.a = gameMode == GameMode.Hardcore ? 1 : 0;
		imgHolderHardcore.color = c;
	}

	public void UpdateUI(){
		Level level = GetLevel();
		// When no level is assigned, or no hardcore twin exists yet in hardcore mode, the button
		// shows a disabled SOON label with locked sprites.
		if(level == null){
			button.interactable = false;
			hardcoreButton.interactable = false;
			nameText.text = "SOON";
			nameText.resizeTextForBestFit = true;
			imgHolder.sprite = lockedSprite;
			imgHolderHardcore.sprite = lockedSpriteHardcore;
			foreach (Image i in stars)
			{
				i.gameObject.SetActive(false);
			}
			return;
		}
		level.Load();
		nameText.text = level.number.ToString();
		if(!level.unlocked){
			// Only the holder matching the level's mode is changed; the other holder keeps its
			// sprite.
			if(!level.isHardCore)imgHolder.sprite = lockedSprite;
			if(level.isHardCore)imgHolderHardcore.sprite = lockedSpriteHardcore;
			button.interactable = false;
			hardcoreButton.interactable = false;
			foreach (Image i in stars)
			{
				i.gameObject.SetActive(false);
			}
			return;
		}
		button.interactable = true;
		hardcoreButton.interactable = true;
		foreach (Image i in stars)
		{
			if(!i.gameObject.activeSelf){
				i.gameObject.SetActive(true);
			}
		}
		// Star slots are fixed as 0 life, 1 collectibles and 2 enemies, so the list needs at least
		// three images.
		stars[0].color = level.lifeStar ? completedStarImg : notCompletedStarImg;
		stars[1].color = level.collectiblesStar ? completedStarImg : notCompletedStarImg;
		stars[2].color = level.enemiesStar ? completedStarImg : notCompletedStarImg;
		// Sprite priority is perfect, then finished by star count, then plain unlocked; a finished
		// level whose star count is outside 0 to 2 keeps its previous sprite.
		if(level.perfect){
			if(!level.isHardCore)imgHolder.sprite = perfectSprite;
			if(level.isHardCore)imgHolderHardcore.sprite = perfectSpriteHardcore;
		}
		else if(level.finished){
			if(level.nbStars==0){
				if(!level.isHardCore)imgHolder.sprite = finishedSprite;
				if(level.isHardCore)imgHolderHardcore.sprite = finishedSpriteHardcore;
			}
			else if(level.nbStars==1){
				if(!level.isHardCore)imgHolder.sprite = OneStarSprite;
				if(level.isHardCore)imgHolderHardcore.sprite = OneStarSpriteHardcore;
			}
			else if(level.nbStars==2){
				if(!level.isHardCore)imgHolder.sprite = TwoStarsSprite;
				if(level.isHardCore)imgHolderHardcore.sprite = TwoStarsSpriteHardcore;
			}
		}
		else if(level.unlocked){
			if(!level.isHardCore)imgHolder.sprite = unlockedSprite;
			if(level.isHardCore)imgHolderHardcore.sprite = unlockedSpriteHardcore;
		}
	}

	public void StartLevel(){
		if(level == null){
			return;
		}
		// The mode is read at click time, so switching mode changes which version starts.
		Level levelToStart = GameManager.Instance.levelManager.gameMode == GameMode.Normal? level: level.hardCoreLevel;
        GameManager.Instance.levelManager.StartLevel(levelToStart);
	}

	void OnDestroy(){
        GameManager.Instance.levelManager.levelsUI.Remove(this);
	}

    void OnValidate()
    {
		// Runs in the editor to preview the label; the SOON text also turns on best-fit sizing.
		if(level != null){
			nameText.text = level.number.ToString();
		}
		else{
			nameText.text = "SOON";
		}
		nameText.resizeTextForBestFit = level==null;
    }

	public Level GetLevel(){
		if(level == null){
			return null;
		}
		return GameManager.Instance.levelManager.gameMode == GameMode.Normal? level : level.hardCoreLevel;
	}
}
