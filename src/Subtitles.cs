/*
 * Shows a subtitle at the bottom or top of the screen over a translucent dark strip. Set and SetT
 * build the text from Strings lookups, with Set optionally prefixing a speaker name and ": ", and
 * they record when the speech started and how long it lasts. Each Update copies text of up to 340
 * characters straight into cutText. Longer text is split into 170-character pages chosen by the
 * elapsed share of the speech, and RightWord moves page edges to word boundaries. OnGUI draws
 * cutText only while subtitles are enabled in settings; Initialize must run first to build the
 * background texture.
 */
using UnityEngine;

public class Subtitles : MonoBehaviour, SubtitlesInterface
{
    private string text;
    Color textColor = Color.white;
    Color backColor = new Color(0, 0, 0, 0.75f);
    private const float verticalOffsetInPercent = 90f;
    private const float maxWidthInPercent = 90f;
    private const int fontSize = 20;
    private bool topAlign;

    private Texture2D backgroundTexture;

    private float lengthSpeak;
    private float startSpeak;

    string cutText;
    public void Initialize()
    {
        // A 1×1 texture filled with backColor, stretched as the background box.
        backgroundTexture = new Texture2D(1, 1);
        backgroundTexture.SetPixel(0, 0, backColor);
        backgroundTexture.Apply();
    }

    public void Set(int objectId, int textLabel, float lengthSpeakVal = 0)
    {
        lengthSpeak = lengthSpeakVal;
        startSpeak = Main.instance.TimeSinceAppStart();
        text = string.Empty;
        // An objectId of 0 means no speaker prefix.
        if (0 != objectId)
        {
            text = Main.strings.GetString(objectId);
            text += ": ";
        }

        text += Main.strings.GetString(textLabel);
    }
    
    public void SetT(int textLabel,float lengthSpeakVal=0)
    {
        lengthSpeak = lengthSpeakVal;
        startSpeak = Main.instance.TimeSinceAppStart();
        text = string.Empty;
        text += Main.strings.GetString(textLabel);
    }

    public void Remove()
    {
        text = null;
    }

    public int Length()
    {
        if (null == text)
        {
            return 0;
        }

        return text.Length;
    }

    public void SetAlign(bool top)
    {
        topAlign = top;
    }
    
    void Update()
    {
        if (null != text)
        {       
            int maxSymInString = 170;
            int maxSymInWindow = 340;

            if (text.Length <= maxSymInWindow)
            {
                cutText = text;
                return;
            }


            float currentTime = Main.instance.TimeSinceAppStart();
            // Elapsed time as a percentage of the speech length; 3 s into 10 s gives 30. A zero
            // length shows the first page.
            float differenceTime = lengthSpeak > 0 ? (currentTime - startSpeak) * 100 / lengthSpeak : 0;

            // From 8 percent on, paging lags the speech by 8 points; for example 30 becomes 22.
            // Values below 8 are kept.
            if (differenceTime >= 8)
            {
                differenceTime -= 8;
            }

            // Page count is the length divided by 170, rounded up; 400 characters give 3 pages of
            // 33.3 percent each.
            int numWindows = text.Length / maxSymInString;
            numWindows += text.Length % maxSymInString > 0 ? 1 : 0;

            float maxPercentageWindow = 100f / numWindows;

            float currentPercentage = 0;
            float currentNumIndow = 0;
            // Picks the page whose percentage band holds differenceTime. For 400 characters at 50,
            // the band 33.3–66.7 selects page 1, which starts at 170. At 100 or more, no band
            // matches and cutText keeps its last value.
            while (currentPercentage < 100)
            {
                if (differenceTime >= currentPercentage && differenceTime < currentPercentage + maxPercentageWindow)
                {
                    int textStart = (int)currentNumIndow * maxSymInString;
                    int lengthText = maxSymInString;
                    // Shortens the last page: page 2 of 400 characters starts at 340, and 170 −
                    // (510 − 400) = 60.
                    if (lengthText + textStart > text.Length)
                    {
                        lengthText = Mathf.CeilToInt(lengthText - ((textStart + maxSymInString) - text.Length));
                    }

                    if ((textStart + lengthText) <= text.Length)
                        RightWord(textStart, lengthText);
                }

                currentPercentage += maxPercentageWindow;
                currentNumIndow++;
            }
        }
        else
        {
            cutText = null;
        }
    }

    void RightWord1(int textStart, int lengthText)
    {
        cutText = text.Substring(textStart, lengthText);
    }

    /// <summary>
    /// Widens the page end rightward to the next space, or to the end of the text. If the page
    /// starts mid-word, it moves the start forward to the first space. It writes cutText from the
    /// resulting range.
    /// </summary>
    void RightWord(int textStart, int lengthText)
    {
        int positionRight = 0;
        int positionLeft = 0;

        if (textStart + lengthText + 1 < text.Length)
        {
            // Scans right only when more than one character follows the page and the two
            // characters at the page end are not both spaces.
            if (text[textStart + lengthText] != ' ' || text[textStart + lengthText + 1] != ' ')
            {
                for (int i = 1; i < text.Length; i++)
                {
                    if (textStart + lengthText + i < text.Length)
                    {
                        if (text[textStart + lengthText + i] == ' ')
                        {
                            positionRight = i;
                            break;
                        }
                    }
                    else
                    {
                        positionRight = i;
                        break;
                    }
                }
            }
        }
        else
        {
            // On the last page, if it starts mid-word and holds no space at all, cutText is left
            // unchanged.
            if (text[textStart - 1] != ' ')
            {
                bool flag = true;
                for (int i = textStart; i < text.Length; i++)
                {
                    if (text[i] == ' ')
                    {
                        flag = false;
                    }
                }

                if (flag) return;
            }
        }

        if (textStart != 0 && text[textStart - 1] != ' ')
        {
            for (int i = 1; i < text.Length; i++)
            {
                if ((textStart + i) < text.Length && text[textStart + i] == ' ')
                {
                    positionLeft = i;
                    break;
                }
            }
        }

        cutText = text.Substring(textStart + positionLeft, lengthText + positionRight - positionLeft);
    }
    
    /// <summary>
    /// The label is 90 percent of the screen wide and centred, with its height measured with word
    /// wrap. Its lower edge sits at 90 percent of the screen height, or at 10 percent when
    /// top-aligned. The strip spans the full width at the same height.
    /// </summary>
    void OnGUI()
    {
        if (!Main.instance.SettingsGetSubtitles()) return;

        if (!string.IsNullOrEmpty(cutText))
        {
            GUIStyle style = GUI.skin.GetStyle("Label");
            style.alignment = TextAnchor.MiddleCenter;
            style.fontSize = Main.ui.FindFontSize(fontSize);
            style.wordWrap = true;
            style.normal.textColor = textColor;
            style.font = Main.ui.GetFont();
            float width = (Screen.width * maxWidthInPercent / 100);
            float height = style.CalcHeight(new GUIContent(cutText), width);

            Rect labelRect = new Rect();
            labelRect.x = (Screen.width - width) / 2f;
            labelRect.width = width;

            Rect backgroundRect = new Rect();
            backgroundRect.x = 0f;
            backgroundRect.width = Screen.width;
            if (!topAlign)
            {
                labelRect.y = Screen.height * verticalOffsetInPercent / 100 - height;
                backgroundRect.y = labelRect.y;
            }
            else
            {
                labelRect.y = Screen.height * (100 - verticalOffsetInPercent) / 100 - height;
                backgroundRect.y = labelRect.y;
            }
            labelRect.height = height;
            backgroundRect.height = height;

            GUI.skin.box.normal.background = backgroundTexture;

            GUI.Box(backgroundRect, GUIContent.none);
            
            GUI.Label(labelRect, cutText);
        }
    }
}
