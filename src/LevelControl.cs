/*
 * Scene navigation. Awake keeps a two-entry history of scene names and marks the tutorial as seen,
 * and BackButton picks a back target from the current scene's name, group and type.
 */
using UnityEngine;

public class LevelControl : MonoBehaviour
{
    private const string tutorialLevelName = "TutorialGame";

    void Awake()
    {
        Profile.profile.applicationQuit = 0;
        // A name is added only when it differs from the last entry, and the oldest is dropped
        // beyond two. After a scene change, entry 0 is the previous scene and entry 1 the current
        // one.
        if (Profile.profile.previousLevelName.Count == 0
            || Profile.profile.previousLevelName[Profile.profile.previousLevelName.Count - 1] != MadLevelManager.MadLevel.currentLevelName)
        {
            Profile.profile.previousLevelName.Add(MadLevelManager.MadLevel.currentLevelName);
            if (Profile.profile.previousLevelName.Count > 2)
            {
                Profile.profile.previousLevelName.RemoveAt(0);
            }
        }
        // After the first tutorial visit, the flag is saved and entry 0 is overwritten, so the
        // history-based back target becomes the group picker.
        if (!Profile.profile.hideTutorial && MadLevelManager.MadLevel.currentLevelName == tutorialLevelName)
        {
            Profile.profile.hideTutorial = true;
            Profile.profile.Save();
            Profile.profile.previousLevelName[0] = "LevelGroupPicker";
        }
    }
    public static void BackButton()
    {
        if (MadLevelManager.MadLevel.currentLevelName == "MainMenu")
        {
            // Every scene's Awake resets applicationQuit to 0. On the main menu, the first press
            // warns and may show an ad; a second press before leaving quits.
            if (Profile.profile.applicationQuit > 0)
            {
                Application.Quit();
            }
            else
            {
                Profile.profile.applicationQuit++;
                SA_Singleton<UM_NotificationController>.instance.ShowNotificationPoup("Exit", "Press Back once more to Exit");
                if (Profile.profile.showAds)
                {
                    SA_Singleton<UM_AdManager>.instance.StartInterstitialAd();
                }
            }
        }
        else if (MadLevelManager.MadLevel.currentGroupName.EndsWith("LevelGroup")
            && MadLevelManager.MadLevel.activeConfiguration.FindLevelByName(MadLevelManager.MadLevel.currentLevelName).type == MadLevelManager.MadLevel.Type.Level)
        {
            // A level inside a "…LevelGroup" group returns to its picker: "ForestLevelGroup" gives
            // "ForestLevelPicker".
            MadLevelManager.MadLevel.LoadLevelByName(MadLevelManager.MadLevel.currentGroupName.Substring(0, MadLevelManager.MadLevel.currentGroupName.IndexOf("LevelGroup")) + "LevelPicker");
        }
        else if (MadLevelManager.MadLevel.currentGroupName.EndsWith("LevelGroup")
            && MadLevelManager.MadLevel.activeConfiguration.FindLevelByName(MadLevelManager.MadLevel.currentLevelName).type == MadLevelManager.MadLevel.Type.Other
            || MadLevelManager.MadLevel.currentGroupName == "Groups"
            && MadLevelManager.MadLevel.activeConfiguration.FindLevelByName(MadLevelManager.MadLevel.currentLevelName).type == MadLevelManager.MadLevel.Type.Level)
        {
            // Reached for non-level scenes in a "…LevelGroup" group or levels in "Groups", because
            // && binds tighter than ||.
            MadLevelManager.MadLevel.LoadLevelByName("LevelGroupPicker");
        }
        else if (MadLevelManager.MadLevel.currentGroupName == "Groups"
            && MadLevelManager.MadLevel.activeConfiguration.FindLevelByName(MadLevelManager.MadLevel.currentLevelName).type == MadLevelManager.MadLevel.Type.Other)
        {
            // A non-level scene in "Groups" goes back to the main menu.
            MadLevelManager.MadLevel.LoadLevelByName("MainMenu");
        }
        else if (Profile.profile != null && Profile.profile.previousLevelName != null && Profile.profile.previousLevelName[0] != string.Empty)
        {
            // Otherwise the previous scene from the history is loaded, with the main menu as the
            // fallback.
            MadLevelManager.MadLevel.LoadLevelByName(Profile.profile.previousLevelName[0]);
        }
        else
        {
            MadLevelManager.MadLevel.LoadLevelByName("MainMenu");
        }
    }
    public void Back()
    {
        BackButton();
    }

    public void ReloadLevel()
    {
        MadLevelManager.MadLevel.ReloadCurrent();
    }

    public void LoadLevelByName(string name)
    {
        MadLevelManager.MadLevel.LoadLevelByName(name);
    }
    public void StartGame()
    {
        if (Profile.profile.hideTutorial)
        {
            MadLevelManager.MadLevel.LoadLevelByName("LevelGroupPicker");
        }
        else
        {
            MadLevelManager.MadLevel.LoadLevelByName(tutorialLevelName);
        }
    }
    public void NextLevel()
    {
        if (MadLevelManager.MadLevel.HasNextInGroup())
        {
            MadLevelManager.MadLevel.LoadNext(MadLevelManager.MadLevel.Type.Level);
        }
        else
        {
            MadLevelManager.MadLevel.LoadLevelByName("LevelGroupPicker");
        }
    }

    public void PreviousLevel()
    {
        if (MadLevelManager.MadLevel.HasPrevious(MadLevelManager.MadLevel.Type.Level))
        {
            MadLevelManager.MadLevel.LoadPrevious(MadLevelManager.MadLevel.Type.Level);
        }
        else
        {
            MadLevelManager.MadLevel.LoadLevelByName("LevelGroupPicker");
        }
    }
    /// <summary>
    /// Loads by build index, bypassing the level manager.
    /// </summary>
    public void ChangeScene(int level)
    {
        Application.LoadLevel(level);
    }

    public void SaveSettings()
    {
        Profile.SaveSettings();
    }
}
