/*
 * Runs the app's startup sequence. It sets the frame rate, turns off multitouch and writes in-app
 * purchase ids to UnlockManager's static fields. iOS ids are the default. On Android, the ids are
 * swapped for the Google Play or Amazon set based on a platform code read from Java. After a short
 * wait it restores the stored audio volume, applies the music volume, queries unlock state and
 * starts loading HomePage.
 */
using UnityEngine;
using System.Collections;

public class LaunchPageManager : MonoBehaviour {
    [Header("ios iap id")]
    public string ios_full_version = string.Empty;
    public string ios_all_content = string.Empty;
    public string ios_no_ads = string.Empty;
    [Header("google play iap id")]

    public string gp_full_version = string.Empty;
    public string gp_all_content = string.Empty;
    public string gp_no_ads = string.Empty;
    [Header("amazon iap id")]
    public string amazon_full_version = string.Empty;
    public string amazon_all_content = string.Empty;
    public string amazon_no_ads = string.Empty;

    [Header("Other")]
    [Range(0.1f, 1)]
    public float bgVolume = 1;


    IEnumerator Start() {
        Application.targetFrameRate = 60;
        //多点触控
        Input.multiTouchEnabled = false;

        //全版本
        UnlockManager.full_version = ios_full_version.Trim();
        //全角色
        UnlockManager.all_content = ios_all_content.Trim();
        //广告
        UnlockManager.no_ads = ios_no_ads.Trim();

        // Init runs while the iOS ids are still set; the Android ids replace them only after this
        // call.
        UnlockManager.instance.Init();

        if(Application.platform == RuntimePlatform.Android) {
            var platformCode = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");
            // Only code 32 selects the Google Play ids. Any other value selects the Amazon ids.
            if(platformCode == 32) {//google play 的平台号32 
                //全版本
                UnlockManager.full_version = gp_full_version.Trim();
                //全角色
                UnlockManager.all_content = gp_all_content.Trim();

                //广告
                UnlockManager.no_ads = gp_no_ads.Trim();
            }
            else {//amaxon UDID
                //全版本
                UnlockManager.full_version = amazon_full_version.Trim();
                //全角色
                UnlockManager.all_content = amazon_all_content.Trim();

                //广告
                UnlockManager.no_ads = amazon_no_ads.Trim();
            }
        }
        yield return new WaitForSeconds(0.12f);

        // The stored int becomes the listener volume. An unset key gives 1, full volume.
        AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
        AudioManager.Instance.bgMusicVolume = bgVolume;
        UnlockManager.instance.GetUnlockAllContent();

        var instance = Loading.Create("HomePage", 0);
        // Marks this loading as the launch loading and sets nextDelay to 2 seconds.
        instance.isLaunchLoading = true;
        //回到主界面的延时
        instance.nextDelay = 2f;
    }
}
