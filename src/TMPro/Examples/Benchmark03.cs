/*
 * Spawns NumberOfNPC text objects at the origin in Start, each showing a yellow "@" at font size
 * 96. A SpawnType of 0 gives each object a TextMeshPro component, and any other value gives it a
 * legacy TextMesh drawn with TheFont. Awake does nothing.
 */
using UnityEngine;

#pragma warning disable 0649
namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;

        
        void Awake()
        {

        }

        
        void Start()
        {
            // When NumberOfNPC is zero or negative, the loop body never runs and nothing is
            // spawned.
            for (int i = 0; i < NumberOfNPC; i++)
            {
                // Any nonzero SpawnType takes the legacy branch, which reads TheFont.material, so
                // TheFont has to be assigned for those values.
                if (SpawnType == 0) // TMP
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMeshPro textMeshPro = go.AddComponent<TextMeshPro>();
                    textMeshPro.alignment = TextAlignmentOptions.Center;
                    textMeshPro.fontSize = 96;
                    textMeshPro.text = "@";
                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else // Legacy
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMesh textMesh = go.AddComponent<TextMesh>();
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material; // Material needs to be assigned this way before setting the font.
                    textMesh.font = TheFont;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;
                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";
                }

            }
        }
    }
}
#pragma warning restore 0649
