/*
 * Radial action menu opened over a focused object. ShowStar records whether closing should spin
 * the star. Show locks the focused object while the star is open and resets it to the base
 * animation. Hovering over a child, or starting a tap on mobile, plays the animation named after
 * that child. A tap on a known child passes the matching Action to Main.ui.UseStar, and any tap
 * closes the star.
 */
using UnityEngine;

[AddComponentMenu("QuestEditor/Menus/Star")]
public class Star : UIControl
{
    /// <summary>
    /// When true, the star rotates while it is hidden.
    /// </summary>
    private bool turn;

    public void ShowStar(bool show, bool turn)
    {
        this.turn = turn;
        Show(show);
    }

    public override void Attenuate(float attenuation)
    {
        base.Attenuate(attenuation);

        Quaternion q = new Quaternion();

        if (!this.turn || Visible)
        {
            q.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
        }
        else
        {
            // Rotation depends on attenuation: 1 gives 0 degrees, 0.5 gives (1 - 0.25) * -45 =
            // -33.75 degrees, and 0 gives -45 degrees.
            q.eulerAngles = new Vector3(0.0f, 0.0f, (1.0f - attenuation * attenuation) * -45.0f);
        }

        transform.rotation = q;
    }

    public override bool OnMouseEnterHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        if (this == reciever)
        {
            PlayAnimation(Utils.GetHashPositive("base"));
        }

        if (HaveChild(reciever))
            PlayAnimation(Utils.GetHashPositive(reciever.name));

        return true;
    }

    public override bool OnMouseLeaveHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        this.PlayAnimation(Utils.GetHashPositive("base"));
        return true;
    }

    public override bool OnRightMouseDownHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        // Returning false leaves right-button presses unhandled by the star.
        return false;
    }

    public override bool OnTapBeginHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        // On mobile the start of a touch takes the role of hover. Elsewhere, returning false
        // leaves the event unhandled.
        if (Main.isMobile)
        {
            if (this == reciever)
            {
                PlayAnimation(Utils.GetHashPositive("base"));
            }

            if (HaveChild(reciever))
                PlayAnimation(Utils.GetHashPositive(reciever.name));
            return true;
        }
        return false;
    }

    public override bool OnTapEndHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        if (Main.isMobile)
            PlayAnimation(Utils.GetHashPositive("base"));

        return true;
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        if (HaveChild(reciever))
            switch (reciever.name)
            {
                // Both case and case2 lead to Action.toVich.
                case "case":
                   
                    Main.ui.UseStar(Action.toVich);
                    break;

				case "case2":

					Main.ui.UseStar(Action.toVich);
					break;

                case "watch":
                    Main.ui.UseStar(Action.toWatch);
                    break;

                case "move":
                    Main.ui.UseStar(Action.toWalk);
                    break;

                case "use":
                    Main.ui.UseStar(Action.toUse);
                    break;
                case "take":
                    Main.ui.UseStar(Action.toTake);
                    break;
                case "speak":
                    Main.ui.UseStar(Action.toSpeak);
                    break;
            }

        // The star closes on every tap, including taps outside its children or on unknown names.
        Show(false);

        return true;
    }

    public override void Show(bool show, bool attenuate = true)
    {
        // The focused object is locked while the star is shown and released when it is hidden,
        // before the base show runs.
        Main.ui.LockFocusedObject(show);
        base.Show(show, attenuate);
        PlayAnimation(Utils.GetHashPositive("base"));
    }
}
