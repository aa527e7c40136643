using MadLevelManager;

/// <summary>
/// Stars of the level group that an entry of group "Groups" opens; the entry is named after that group.
/// </summary>
public class StarsUtil
{
    public static int CountAcquiredStars(string groupName)
    {
        int stars = 0;
        foreach (string levelName in MadLevel.GetAllLevelNames(MadLevel.Type.Level, groupName))
        {
            for (int star = 1; star <= 3; star++)
            {
                if (MadLevelProfile.GetLevelBoolean(levelName, "star_" + star))
                {
                    stars++;
                }
            }
        }
        return stars;
    }

    public static int CountAvailableStars(string groupName)
    {
        return MadLevel.GetAllLevelNames(MadLevel.Type.Level, groupName).Length * 3;
    }
}
