/*
 * Rating prompt that closes with a fade when any of its four named buttons is tapped.
 */
using UnityEngine;

[AddComponentMenu("QuestEditor/Menus/RateUs")]
public class RateUs : UIControl
{
    public override void Show(bool show, bool attenuate = true)
    {
        base.Show(show, attenuate);
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        switch (reciever.name)
        {
            case "NoThanks":
                // Storing Rate = 1 records a final answer. Only NoThanks and ImReadyNow write it.
                // Later and Close just hide the prompt and leave the stored value unchanged.
                PlayerPrefs.SetInt("Rate", 1);
                Show(false, true);
                return true;

            case "Later":
                Show(false, true);
                return true;

            case "ImReadyNow":
                PlayerPrefs.SetInt("Rate", 1);
                Show(false, true);
                return true;

            case "Close":
                Show(false, true);
                return true;
        }

        return true;
    }
}
