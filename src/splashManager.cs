/*
 * Runs the splash screen. If a game manager already exists, it activates the menu and game manager
 * and removes itself. Otherwise it waits for the native cloud services, hooks the data cache's
 * cloud callbacks, enables cloud storage and synchronizes. Once the key-value store reports it is
 * initialized, the menu appears half a second later and the splash background fades out before the
 * splash object is destroyed. Change notifications for unpulled data, a new account or a server
 * change each copy every cached key's cloud value back to the cloud.
 */
using PeldeLix.Module.Cache;
using PeldeLix.Module.Display;
using PeldeLix.Module.InputManager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class SplashManager : MonoBehaviour {
    public GameObject gameManager;
    public GameObject mainMenu;
    public Image bg;
    // Use this for initialization
    void Start () {
		if (GameManager.Instance!=null){
			mainMenu.SetActive(true);
			gameManager.SetActive(true);
			Destroy(gameObject);
			return;
		}
        StartCoroutine(waitForCloudToBeInitialized());
    }

    IEnumerator waitForCloudToBeInitialized()
    {
        // Waits one second first, then polls once per frame until the binding and cloud services
        // exist and report that they are initialized.
        yield return new WaitForSeconds(1.0f);

        while (NPBinding.Instance == null || (NPBinding.CloudServices == null || !NPBinding.CloudServices.IsInitialised()))
        {
            yield return null;
        }
        setupDataCacheForCloud();
    }

    void setupDataCacheForCloud()
    {
        DataCache.setOnKeyValueInitializedAction((bool success) =>
        {
            Debug.Log("Cloud initialized");
            Sequence.Create()
                .AddDelay(0.5f)
                .AddMethod(GoToMainMenu)
                .Run();

        });
        DataCache.setOnKeyValueSynchronizedAction((bool success) =>
        {
        });
        DataCache.setOnKeyValueChangedAction((eCloudDataStoreValueChangeReason reason, string[] keys) =>
        {
            string keysString = string.Empty;
            foreach (string item in keys)
            {
                keysString += item + ",";
            }
            keysString += ",";
            if (reason == eCloudDataStoreValueChangeReason.NOT_PULLED)
            {
                HandleNotPulledKey(keys);
            }
            else if (reason == eCloudDataStoreValueChangeReason.NEW_ACCOUNT)
            {
                HandleNewAccount(keys);
            }
            else if (reason == eCloudDataStoreValueChangeReason.SERVER_CHANGE)
            {
                HandleConflicts(keys);
            }

        });
        // Cloud use is switched on only after every callback is registered.
        DataCache.useCloudServices = true;
        DataCache.Synchronize();
    }

    private void GoToMainMenu(){
		mainMenu.SetActive(true);
		gameManager.SetActive(true);
		Color c = Color.white;
		// Fades the background alpha from 1 to 0 with linear easing, and destroys the splash
		// object when the count ends.
		Extensions.CountTo(1,0,1,(float val) => {
			c.a = val;
			bg.color = c;
		},() => {
			Destroy(gameObject);
		},Easings.EasingFunctions.Linear);
	}

    void HandleNotPulledKey(string[] keys)
    {
        List<string> keyArray = DataCache.getAllKeys();
        foreach (string key in keyArray)
        {
            string val = NPBinding.CloudServices.GetString(key);
            NPBinding.CloudServices.SetString(key, val);
        }
    }

    void HandleNewAccount(string[] keys)
    {
        List<string> keyArray = DataCache.getAllKeys();
        foreach (string key in keyArray)
        {
            string val = NPBinding.CloudServices.GetString(key);
            NPBinding.CloudServices.SetString(key, val);
        }
    }

    void HandleConflicts(string[] keys)
    {
        List<string> keyArray = DataCache.getAllKeys();
        foreach (string key in keyArray)
        {
            string val = NPBinding.CloudServices.GetString(key);
            NPBinding.CloudServices.SetString(key, val);
        }
    }
}
