// Replacement for Mad Level Manager, a Unity asset that no registry serves: the level
// configuration read from the game's Resources/LevelConfiguration.txt, the current level and
// group, and the player's profile kept in a file so that a restart keeps progress.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace MadLevelManager
{
    public class MadLevelConfiguration
    {
        public class Level
        {
            public string name, sceneName;
            public MadLevel.Type type;
            public bool locked;
            public Group group;
        }

        public class Group
        {
            public int id;
            public string name;
        }

        public readonly List<Level> levels = new List<Level>();
        public readonly List<Group> groups = new List<Group>();

        /// <summary>Reads lines of "group,level,type,scene,locked"; '#' starts a comment.</summary>
        public static MadLevelConfiguration Read(string file)
        {
            var configuration = new MadLevelConfiguration();
            foreach (var line in File.ReadLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                var parts = line.Split(',');
                var group = configuration.FindGroupByName(parts[0]);
                if (group == null)
                    configuration.groups.Add(group = new Group { id = configuration.groups.Count, name = parts[0] });
                configuration.levels.Add(new Level
                {
                    group = group, name = parts[1], type = Enum.Parse<MadLevel.Type>(parts[2]), sceneName = parts[3], locked = bool.Parse(parts[4])
                });
            }
            return configuration;
        }

        public Level FindLevelByName(string name) => levels.Find(l => l.name == name);

        public Group FindGroupByName(string name) => groups.Find(g => g.name == name);

        public int FindLevelIndex(MadLevel.Type type, string name) => levels.FindAll(l => l.type == type).FindIndex(l => l.name == name);

        public int FindLevelIndex(MadLevel.Type type, int groupId, string name) =>
            levels.FindAll(l => l.type == type && l.group.id == groupId).FindIndex(l => l.name == name);
    }

    public static class MadLevel
    {
        public enum Type { Other, Level, Extra }

        public static readonly MadLevelConfiguration activeConfiguration =
            MadLevelConfiguration.Read(Path.Combine(AppContext.BaseDirectory, "Resources", "LevelConfiguration.txt"));
        static MadLevelConfiguration.Level current;

        /// <summary>The level last asked for by name, or the first one played in the loaded scene.</summary>
        static MadLevelConfiguration.Level Current
        {
            get
            {
                if (current == null || current.sceneName != Application.loadedLevelName)
                    current = activeConfiguration.levels.Find(l => l.sceneName == Application.loadedLevelName);
                return current;
            }
        }

        public static string currentLevelName => Current.name;
        public static string currentGroupName => Current.group.name;

        public static void LoadLevelByName(string name)
        {
            current = activeConfiguration.FindLevelByName(name);
            Application.LoadLevel(current.sceneName);
        }

        public static void ReloadCurrent() => LoadLevelByName(currentLevelName);

        /// <summary>The nearest level of that type in the current group, after (step 1) or before (-1).</summary>
        static MadLevelConfiguration.Level Neighbour(Type type, int step)
        {
            var levels = activeConfiguration.levels;
            for (int i = levels.IndexOf(Current) + step; i >= 0 && i < levels.Count && levels[i].group == Current.group; i += step)
                if (levels[i].type == type)
                    return levels[i];
            return null;
        }

        public static bool HasNextInGroup() => Neighbour(Type.Level, 1) != null;
        public static bool HasPrevious(Type type) => Neighbour(type, -1) != null;
        public static void LoadNext(Type type) => LoadLevelByName(Neighbour(type, 1).name);
        public static void LoadPrevious(Type type) => LoadLevelByName(Neighbour(type, -1).name);
        public static string GetNextLevelName(Type type) => Neighbour(type, 1)?.name;

        public static string[] GetAllLevelNames(Type type, string groupName) =>
            activeConfiguration.levels.Where(l => l.type == type && l.group.name == groupName).Select(l => l.name).ToArray();
    }

    public static class MadLevelProfile
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "profile.json");
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
            : new Dictionary<string, string>();

        static string Get(string key) => Values.TryGetValue(key, out var value) ? value : null;

        static void Set(string key, object value)
        {
            Values[key] = value.ToString();
            File.WriteAllText(file, JsonSerializer.Serialize(Values));
        }

        public static void Reset()
        {
            Values.Clear();
            File.Delete(file);
        }

        public static bool IsLocked(string level) => Get(level + "/locked") is string locked ? bool.Parse(locked) : MadLevel.activeConfiguration.FindLevelByName(level).locked;
        public static void SetLocked(string level, bool locked) => Set(level + "/locked", locked);
        public static bool IsCompleted(string level) => GetLevelBoolean(level, "completed");
        public static void SetCompleted(string level, bool completed) => SetLevelBoolean(level, "completed", completed);

        public static bool GetLevelBoolean(string level, string property) => Get(level + "/" + property) == true.ToString();
        public static void SetLevelBoolean(string level, string property, bool value) => Set(level + "/" + property, value);
        public static int GetLevelInteger(string level, string property) => int.Parse(Get(level + "/" + property) ?? "0");
        public static void SetLevelInteger(string level, string property, int value) => Set(level + "/" + property, value);
        public static string GetLevelString(string level, string property) => Get(level + "/" + property) ?? "";
        public static void SetLevelString(string level, string property, string value) => Set(level + "/" + property, value);

        public static string GetProfileString(string property) => Get("profile/" + property) ?? "";
        public static void SetProfileString(string property, string value) => Set("profile/" + property, value);
    }
}
