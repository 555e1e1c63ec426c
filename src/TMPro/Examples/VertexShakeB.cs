/*
 * Makes TextMeshPro text wobble: a coroutine repeatedly takes each visible character quad, scales
 * it by a random factor, rotates it with a small random angle shared by its whole line, and
 * uploads the result to the text meshes. Awake caches the text component, OnEnable and OnDisable
 * add and remove a text-changed handler that only raises a flag, and Start launches the coroutine,
 * which checks that flag to resize its vertex buffers.
 */
using UnityEngine;
using System.Collections;

namespace TMPro.Examples
{
    public class VertexShakeB : MonoBehaviour
    {
        private TMP_Text m_TextComponent;

        private bool hasTextChanged;

        public float AngleMultiplier = 1.0f;
        public float SpeedMultiplier = 1.0f;
        public float CurveScale = 1.0f;

        void Awake()
        {
            m_TextComponent = GetComponent<TMP_Text>();
        }

        void OnEnable()
        {
            // The event fires for text changes on any TMP object, so the handler compares against
            // its own component; removing it in OnDisable stops a disabled component from still
            // being called.
            TMPro_EventManager.TEXT_CHANGED_EVENT.Add(ON_TEXT_CHANGED);
        }

        void OnDisable()
        {
            TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(ON_TEXT_CHANGED);
        }

        void Start()
        {
            StartCoroutine(AnimateVertexColors());
        }

        void ON_TEXT_CHANGED(Object obj)
        {
            if (obj == m_TextComponent)
                hasTextChanged = true;
        }

        IEnumerator AnimateVertexColors()
        {
            // Force the text object to be generated immediately and update the text information.
            m_TextComponent.ForceMeshUpdate();
            // ForceMeshUpdate fills textInfo at once, so the first pass reads real character, line
            // and mesh data; textInfo is fetched once and read on every later pass.
            TMP_TextInfo textInfo = m_TextComponent.textInfo;

            Vector3[][] copyOfVertices = new Vector3[0][];

            // Starting with the flag set makes the first pass allocate buffers, since
            // copyOfVertices begins empty.
            hasTextChanged = true;

            while (true)
            {
                // Allocate new vertices arrays if necessary.
                if (hasTextChanged)
                {
                    // The outer array only grows, but each inner array is reallocated to its
                    // mesh's vertex count; two materials with 40 and 8 vertices give buffers of 40
                    // and 8.
                    if (copyOfVertices.Length < textInfo.meshInfo.Length)
                        copyOfVertices = new Vector3[textInfo.meshInfo.Length][];

                    for (int i = 0; i < textInfo.meshInfo.Length; i++)
                    {
                        int length = textInfo.meshInfo[i].vertices.Length;
                        copyOfVertices[i] = new Vector3[length];
                    }

                    hasTextChanged = false;
                }

                int characterCount = textInfo.characterCount;

                // If No Characters then just yield and wait for some text to be added
                if (characterCount == 0)
                {
                    // With no characters it polls every 0.25 s; buffers still get resized after
                    // later text arrives because the flag is checked at the top of each pass.
                    yield return new WaitForSeconds(0.25f);
                    continue;
                }

                int lineCount = textInfo.lineCount;

                for (int i = 0; i < lineCount; i++)
                {
                    int firstCharacterInLine = textInfo.lineInfo[i].firstCharacterIndex;
                    int lastCharacterInLine = textInfo.lineInfo[i].lastCharacterIndex;

                    // posBefore is the line's center, the midpoint of the first character's
                    // bottom-left and the last one's top-right: (0,0) and (100,20) give (50,10).
                    // One rotation of at most 0.25 degrees either way is drawn per line, so the
                    // line tilts as a unit.
                    Vector3 posBefore = (textInfo.characterInfo[firstCharacterInLine].bottomLeft + textInfo.characterInfo[lastCharacterInLine].topRight) / 2;

                    Quaternion WiggleRotation = Quaternion.Euler(0f, 0f, Random.Range(-0.25f, 0.25f));

                    // Iterate through each of the elements in the line.
                    for (int j = firstCharacterInLine; j <= lastCharacterInLine; j++)
                    {
                        if (!textInfo.characterInfo[j].isVisible)
                            continue;

                        int materialIndex = textInfo.characterInfo[j].materialReferenceIndex;

                        // Get the index of the first vertex of this character.
                        int vertexIndex = textInfo.characterInfo[j].vertexIndex;

                        // Get a reference to the vertices array.
                        Vector3[] sourceVertices = textInfo.meshInfo[materialIndex].vertices;
                       
                        // Vertices 0 and 2 of a quad are opposite corners, so their midpoint is
                        // its center; subtracting it makes the scale act relative to that center.
                        Vector3 posCurrent = (sourceVertices[vertexIndex + 0] + sourceVertices[vertexIndex + 2]) / 2;

                        copyOfVertices[materialIndex][vertexIndex + 0] = sourceVertices[vertexIndex + 0] - posCurrent;
                        copyOfVertices[materialIndex][vertexIndex + 1] = sourceVertices[vertexIndex + 1] - posCurrent;
                        copyOfVertices[materialIndex][vertexIndex + 2] = sourceVertices[vertexIndex + 2] - posCurrent;
                        copyOfVertices[materialIndex][vertexIndex + 3] = sourceVertices[vertexIndex + 3] - posCurrent;

                        float WiggleSize = Random.Range(0.95f, 1.05f);
                        // Scale is drawn per character between 0.95 and 1.05; this TRS matrix,
                        // like the rotation one below, also translates by Vector3.one.
                        Matrix4x4 matrix = Matrix4x4.TRS(Vector3.one, Quaternion.identity, Vector3.one * WiggleSize);

                        copyOfVertices[materialIndex][vertexIndex + 0] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 0]);
                        copyOfVertices[materialIndex][vertexIndex + 1] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 1]);
                        copyOfVertices[materialIndex][vertexIndex + 2] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 2]);
                        copyOfVertices[materialIndex][vertexIndex + 3] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 3]);

                        copyOfVertices[materialIndex][vertexIndex + 0] += posCurrent;
                        copyOfVertices[materialIndex][vertexIndex + 1] += posCurrent;
                        copyOfVertices[materialIndex][vertexIndex + 2] += posCurrent;
                        copyOfVertices[materialIndex][vertexIndex + 3] += posCurrent;

                        // Shifting to the line's center before rotating makes every character in
                        // the line turn about the same point instead of each spinning in place.
                        copyOfVertices[materialIndex][vertexIndex + 0] -= posBefore;
                        copyOfVertices[materialIndex][vertexIndex + 1] -= posBefore;
                        copyOfVertices[materialIndex][vertexIndex + 2] -= posBefore;
                        copyOfVertices[materialIndex][vertexIndex + 3] -= posBefore;

                        matrix = Matrix4x4.TRS(Vector3.one, WiggleRotation, Vector3.one);

                        copyOfVertices[materialIndex][vertexIndex + 0] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 0]);
                        copyOfVertices[materialIndex][vertexIndex + 1] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 1]);
                        copyOfVertices[materialIndex][vertexIndex + 2] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 2]);
                        copyOfVertices[materialIndex][vertexIndex + 3] = matrix.MultiplyPoint3x4(copyOfVertices[materialIndex][vertexIndex + 3]);

                        copyOfVertices[materialIndex][vertexIndex + 0] += posBefore;
                        copyOfVertices[materialIndex][vertexIndex + 1] += posBefore;
                        copyOfVertices[materialIndex][vertexIndex + 2] += posBefore;
                        copyOfVertices[materialIndex][vertexIndex + 3] += posBefore;
                    }
                }
               
                // Upload the mesh with the revised information
                for (int i = 0; i < textInfo.meshInfo.Length; i++)
                {
                    // Only the mesh receives the copied positions; textInfo's source vertices stay
                    // as generated, so each pass starts from the unmodified layout and the wobble
                    // never accumulates, repeating every 0.1 s.
                    textInfo.meshInfo[i].mesh.vertices = copyOfVertices[i];
                    m_TextComponent.UpdateGeometry(textInfo.meshInfo[i].mesh, i);
                }

                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
