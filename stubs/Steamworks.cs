// Stand-in for Steamworks.NET and its SteamManager: the Steam client is not here, so SteamManager.Initialized is false
// (tests may set it). The calls record what they are given in public static fields a test can read, and return plain
// values (set/store succeed; persona "Player", build 0, language "english").
using System.Collections.Generic;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	public static bool Initialized { get; set; }
}

namespace Steamworks
{
	public static class SteamFriends
	{
		const string PersonaName = "Player";

		public static string GetPersonaName() { return PersonaName; }
	}

	public static class SteamApps
	{
		const string CurrentGameLanguage = "english";

		public static int GetAppBuildId() { return 0; }
		public static string GetCurrentGameLanguage() { return CurrentGameLanguage; }
	}

	public static class SteamUserStats
	{
		public static readonly List<string> AchievementsSet = new List<string>();
		public static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
		public static int StoreCount;

		public static bool SetAchievement(string pchName)
		{
			AchievementsSet.Add(pchName);
			return true;
		}

		public static bool SetStat(string pchName, int nData)
		{
			Stats[pchName] = nData;
			return true;
		}

		public static bool StoreStats()
		{
			StoreCount++;
			return true;
		}
	}
}
