/*
 * Keeps one Profile object alive across scene loads as a static singleton. It holds tips, sound,
 * ads and scene history, and persists a subset through ProfileData as a serialized profile string.
 * Each scene's Awake also chooses which music track fades in or out, and billing setup decides
 * whether ads run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fields written by Save and restored by Load; all other Profile fields keep their inspector
/// values.
/// </summary>
[Serializable()]
internal class ProfileData
{
    public int tipsNumber;
    public bool hideTutorial;
    public bool isSoundOff;
    public float volume;
}
public class Profile : MonoBehaviour
{
    public static Profile profile;
    public int tipsNumber = 10;
    public int applicationQuit;
    public int frameRate = 30;
    public const int defaultFrameRate = 30;
    public int bannerId;
    public AudioSource musicPositive;
    public AudioSource musicSoft;
    public float musicLastVolume;
    public List<string> previousLevelName;
    public bool showAds;
    public int adCounter;
    public bool hideTutorial;

    private AudioVolumeControl soft;
    private AudioVolumeControl positive;
    public bool isSoundOff;

    void Awake()
    {
        // The first instance survives scene loads along with its music sources and loads saved
        // settings. Sound off mutes the listener instead of fading music in.
        if (profile == null)
        {
            DontDestroyOnLoad(gameObject);
            DontDestroyOnLoad(musicPositive);
            DontDestroyOnLoad(musicSoft);
            profile = this;
            AudioListener.volume = 0.5f;
            Load();
            if (profile.musicSoft != null)
                soft = profile.musicSoft.GetComponent<AudioVolumeControl>();
            if (profile.musicPositive != null)
                positive = profile.musicPositive.GetComponent<AudioVolumeControl>();
            if (!isSoundOff && profile.musicPositive != null)
            {
                positive.FadeIn();
            }
            else
            {
                AudioListener.volume = 0;
            }
            // Billing connects once; the handler unsubscribes itself.
            UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinishedAction;
            SA_Singleton<UM_InAppPurchaseManager>.instance.Init();
        }
        else if (profile != this)
        {
            // A later scene's copy destroys its own object. The rest of Awake still runs and acts
            // on the static instance, so music follows each scene.
            Destroy(gameObject);
        }

        if (showAds
            && !SA_Singleton<UM_AdManager>.instance.IsInited)
        {
            SA_Singleton<UM_AdManager>.instance.Init();
        }

        // Level scenes fade the positive track out. Non-level scenes outside "…Group" groups, the
        // Shop and "Animations" fade it back in while the soft track fades out.
        MadLevelManager.MadLevel.Type levelType = MadLevelManager.MadLevel.activeConfiguration.FindLevelByName(MadLevelManager.MadLevel.currentLevelName).type;
        if (profile.musicPositive != null && levelType == MadLevelManager.MadLevel.Type.Level)
        {
            profile.positive.FadeOut();
        }
        else if (!profile.isSoundOff && profile.musicPositive != null
            && !MadLevelManager.MadLevel.currentGroupName.EndsWith("Group")
            && MadLevelManager.MadLevel.currentLevelName != "Shop"
            && MadLevelManager.MadLevel.currentGroupName != "Animations")
        {
            if (profile.musicSoft != null)
            {
                profile.soft.FadeOut();
            }
            profile.positive.FadeIn();
        }

        // The soft track plays only for levels in "…Group" groups, and fades out elsewhere except
        // in "Animations".
        if (MadLevelManager.MadLevel.currentGroupName.EndsWith("Group") && levelType == MadLevelManager.MadLevel.Type.Level && profile.musicSoft != null)
        {
            profile.soft.FadeIn();
        }
        else if (!MadLevelManager.MadLevel.currentGroupName.EndsWith("Group") || levelType != MadLevelManager.MadLevel.Type.Level)
        {
            if (MadLevelManager.MadLevel.currentGroupName != "Animations" && profile.musicSoft != null)
            {
                profile.soft.FadeOut();
            }
        }
        Application.targetFrameRate = frameRate;
    }

    public void Save()
    {
        var data = new ProfileData();
        data.tipsNumber = tipsNumber;
        data.hideTutorial = hideTutorial;
        data.isSoundOff = isSoundOff;
        data.volume = musicLastVolume;
        MadLevelManager.MadLevelProfile.SetProfileString("profile", Serializer.SerializeObject(data));
    }

    public void Load()
    {
        string dataStr = MadLevelManager.MadLevelProfile.GetProfileString("profile");
        // With nothing stored, the inspector defaults remain, such as 10 tips.
        if (dataStr.Length > 0)
        {
            var data = Serializer.DeserializeObject<ProfileData>(dataStr);
            tipsNumber = data.tipsNumber;
            hideTutorial = data.hideTutorial;
            isSoundOff = data.isSoundOff;
            musicLastVolume = data.volume;
        }
    }

    /// <summary>
    /// GameObject.Find sees only active objects, so the panel must be open when this runs.
    /// </summary>
    public static void SaveSettings()
    {
        profile.Save();
        GameObject go = GameObject.Find("SettingsPanel");
        go.SetActive(false);
    }
    private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinishedAction;
        if (result.isSuccess)
        {
            Debug.Log("Connected");
            if (MadLevelManager.MadLevel.currentLevelName == "Shop")
            {
                MadLevelManager.MadLevel.ReloadCurrent();
            }
        }
        else
        {
            SA_Singleton<UM_NotificationController>.instance.ShowNotificationPoup("Failed to connect", "Failed to connect. Please try again later.");
            Debug.Log("Failed to connect: " + result.message);
        }
        // Whatever the connection result, ads are turned on and an interstitial starts unless
        // "no_ads" is purchased; iPhone builds skip this.
        if (!SA_Singleton<UM_InAppPurchaseManager>.instance.IsProductPurchased("no_ads")
            && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            showAds = true;
            SA_Singleton<UM_AdManager>.instance.Init();
            SA_Singleton<UM_AdManager>.instance.StartInterstitialAd();
        }
    }
}
