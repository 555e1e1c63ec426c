using UnityEngine;

// Hint icon of a scene object: one icon object per cursor index, the one for the object's
// current cursorIndex is shown, as opaque as the UI's hint fade (up while ShowHints is hovered).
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

	void Update()
	{
		foreach (GameObject g in go)
			g.GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, Main.ui.GetHintFade());
	}
}
