using UnityEngine;

// Hint icon of a scene object: one icon object per cursor index, the one for the object's
// current cursorIndex is shown.
public class HintIcon : MonoBehaviour
{
	public GameObject[] go;

	public void EnableGo()
	{
		int index = GetComponent<SceneObject>().cursorIndex;
		for (int i = 0; i < go.Length; i++)
		{
			go[i].SetActive(i == index);
		}
	}
}
