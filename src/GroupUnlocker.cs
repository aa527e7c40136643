/*
 * Unlocks entries of the "Groups" group by stars. Each entry opens once stars earned across all
 * earlier entries reach the sum of floor(available × requiredPercentage) over them. With 30
 * available stars earlier and 0.8, 24 are needed. The first entry is never unlocked here because
 * its requirement is 0. The scene reloads after each unlock, and the star total is displayed.
 */
using System;
using UnityEngine;

public class GroupUnlocker : MonoBehaviour
{
    public UnityEngine.UI.Text score;
    public float requiredPercentage = 0.8f;

    void Start ()
    {
        string[] levelNames = MadLevelManager.MadLevel.GetAllLevelNames(MadLevelManager.MadLevel.Type.Level, "Groups");
        int currentStarCount = 0;
        int needForUnlockStarCount = 0;
        for (int i = 0; i < levelNames.Length; i++)
        {
            string levelName = levelNames[i];
            if ((currentStarCount >= needForUnlockStarCount)
                && needForUnlockStarCount > 0
                && MadLevelManager.MadLevelProfile.IsLocked(levelName))
            {
                MadLevelManager.MadLevelProfile.SetLocked(levelName, false);
                MadLevelManager.MadLevel.ReloadCurrent();
            }
            currentStarCount += StarsUtil.CountAcquiredStars(levelName);
            needForUnlockStarCount += (int)(StarsUtil.CountAvailableStars(levelName) * requiredPercentage);
        }
        score.text = currentStarCount.ToString();
    }
}
