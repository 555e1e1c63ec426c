// Stand-in for Unity's SystemLanguage (values as in Unity; only the ones the game and Application need).
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English = 10,
		Russian = 30,
	}
}
