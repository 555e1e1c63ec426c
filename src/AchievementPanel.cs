/*
 * Plays a one-shot achievement popup. Init starts a coroutine that waits, looks up the panel's
 * parts by name, slides the panel down and fades in its texts. It then fills a circle up to the
 * given percentage, shows a cup at exactly 100, and finally fades every part out and destroys the
 * object. GetObjectByName searches the active hierarchy under this object, while the static
 * FindGameObject only checks the direct children of a given parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementPanel : MonoBehaviour {

    private Image circle, cup, BG;
    private Text achievementUnlocked, percent;
    private RectTransform panel;
    private Text text;
    private float achievementPercent;

    public void Init(string textAchievement, float procAchievement) {
        StartCoroutine(Animation(textAchievement, procAchievement));
    }

    IEnumerator Animation(string textAchievement, float procAchievement) {
        yield return new WaitForSeconds(1.5f);

        achievementPercent = procAchievement;
        // Parts are looked up by name among the active objects of this panel, itself included.
        text = GetObjectByName<Text>("Text");
        if (text != null) {
            text.text = textAchievement;
        }
        circle = GetObjectByName<Image>("circle");
        cup = GetObjectByName<Image>("cup");
        BG = GetObjectByName<Image>("BG");
        achievementUnlocked = GetObjectByName<Text>("achievementUnlocked");
        percent = GetObjectByName<Text>("percent");
        panel = GetObjectByName<RectTransform>("Panel");

        yield return new WaitForSeconds(0.1f);
        // Only circle is checked; if it is missing, the coroutine ends here and the Destroy at the
        // end is never reached.
        if (circle == null) {
            yield break;
        }

        // Moves the panel down 5 units a step until its local y is zero or below, so a start at y
        // 300 takes 60 steps. The tiny wait makes each step last about one frame, and z is reset
        // to 0.
        while (panel.localPosition.y > 0) {
            panel.localPosition = new Vector3(panel.localPosition.x, panel.localPosition.y - 5);
            yield return new WaitForSeconds(0.0001f);
        }

        float alpha = 0f;
        // Adds 0.02 alpha per step, which takes about 40 steps to reach 0.8.
        while (alpha < 0.8f) {
            alpha += 0.02f;
            text.color = new Color(1, 1, 1, alpha);
            achievementUnlocked.color = new Color(1, 1, 1, alpha);
            yield return new WaitForSeconds(0.01f);
        }

        float fill = 0f;
        // For 75, lim is 0.75. Fill rises in 0.02 steps and can overshoot, so the label may
        // briefly read 76% before the line after the loop shows the exact "75%".
        float lim = (achievementPercent / 100);
        while (fill < lim) {
            yield return new WaitForSeconds(0.001f);
            fill += 0.02f;
            percent.text = Convert.ToString(Convert.ToInt32(fill * 100)) + "%";
            circle.fillAmount = fill;
        }
        percent.text = achievementPercent + "%";

        yield return new WaitForSeconds(0.5f);

        if (achievementPercent == 100) {
            percent.text = string.Empty;
            alpha = 0f;
            while (alpha < 0.8f) {
                alpha += 0.01f;
                cup.color = new Color(1, 1, 1, alpha);
                yield return new WaitForSeconds(0.01f);
            }
        }

        yield return new WaitForSeconds(1f);

        // Every part loses 0.01 alpha per step until the main text is transparent, which takes
        // about 80 steps from 0.8. The other parts fade from their own alphas.
        while (text.color.a > 0) {
            percent.color = new Color(1, 1, 1, percent.color.a - 0.01f);
            BG.color = new Color(1, 1, 1, BG.color.a - 0.01f);
            cup.color = new Color(1, 1, 1, cup.color.a - 0.01f);
            text.color = new Color(1, 1, 1, text.color.a - 0.01f);
            achievementUnlocked.color = new Color(1, 1, 1, achievementUnlocked.color.a - 0.01f);
            circle.color = new Color(1, 1, 1, circle.color.a - 0.01f);
            yield return new WaitForSeconds(0.01f);
        }

        Destroy(gameObject);
    }
    /// <summary>
    /// Returns null when no active object of the panel has that name or it lacks the component.
    /// </summary>
    public T GetObjectByName<T>(string name) {
        // Includes this object and only active children. The first name match wins even if it
        // lacks T, and the search stops there.
        foreach (Transform obj in GetComponentsInChildren<Transform>()) {
            if (name == obj.name) {
                return obj.GetComponent<T>();
            }
        }
        return default(T);
    }
    
    /// <summary>
    /// Checks direct children only, inactive ones included, and returns the first name match.
    /// </summary>
    public static GameObject FindGameObject(string name, GameObject parentObject) {
        for (int i = 0; i < parentObject.transform.childCount; i++) {
            if (name == parentObject.transform.GetChild(i).gameObject.name) {
                return parentObject.transform.GetChild(i).gameObject;
            }
        }
        return null;
    }
}
