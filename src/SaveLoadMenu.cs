/*
 * Slot menu used for both saving and loading. SettingsMenu picks the mode with SetSaveMode or
 * SetLoadMode before showing it. Show then labels six slots from their saved time stamps and
 * enables each slot's collider to suit the mode. A tap on SlotN calls Save or Load for N. Save
 * writes at once and returns to the settings menu. Load only records the slot and starts a fader,
 * and the game loads when the fader raises faderLoadGame back through OnUIEvent.
 */
using UnityEngine;

[AddComponentMenu("QuestEditor/Menus/SaveLoadMenu")]
public class SaveLoadMenu : UIControl
{
    /// <summary>
    /// Slot chosen by Load, kept until the faderLoadGame event reads it.
    /// </summary>
    int  slotToLoad;
    /// <summary>
    /// Starts true, so the menu is in save mode until SetLoadMode is called.
    /// </summary>
    bool saveMode = true;

    public override void Show(bool show, bool attenuate = true)
    {
        base.Show(show, attenuate);
        if (show)
        {
            for (int i = 0; i < 6; i++)
            {
                UITextButton ctrl = GetControl<UITextButton>("Slot" + i);
                PolygonCollider2D collider = ctrl.GetComponent<PolygonCollider2D>();

                
                string txt = Main.instance.StatesLoadTimeStamp(i);
                if (string.IsNullOrEmpty(txt))
                {
					if (Main.instance.language == Main.Lang.RU) txt = "Пусто"; else 
						txt = "Empty";
                    
                    // An empty slot can be tapped only in save mode, since there is nothing to
                    // load from it.
                    collider.enabled = saveMode;
                }
                else
                {
                    collider.enabled = true;
                }

                // Slot 0 gets two suffixes, the translated SaveLoadMenuAuto line here and a fixed
                // Autosave text below, so its label reads "1. <stamp>\n<translated>(Autosave)".
                if (i == 0) txt = txt + "\n" + Main.strings.TranslateString("SaveLoadMenuAuto");
                txt = (i + 1) + ". " + txt;


                if (i == 0)
                {
                    if (Main.instance.language == Main.Lang.RU) txt += "(Автосохранение)";
                    else txt += "(Autosave)";
                    
                    // This overrides the collider choice made above. The autosave slot can be
                    // tapped only in load mode, whether it is empty or not.
                    collider.enabled = !saveMode;
                }

                ctrl.SetText(txt);
            }
        }
    }

    void SetSaveOrLoadMode(bool saveMode)
    {
        this.saveMode = saveMode;
        if (saveMode)
        {
            GetControl("LoadText").Show(false, false);
            GetControl("SaveText").Show(true);
        }
        else
        {
            GetControl("SaveText").Show(false, false);
            GetControl("LoadText").Show(true);
        }
    }

    public void SetSaveMode()
    {
        SetSaveOrLoadMode(true);
    }

    public void SetLoadMode()
    {
        SetSaveOrLoadMode(false);
    }

    void Save(int slot)
    {
        // Slot 0 is never written from this menu. Its collider is also off in save mode.
        if (slot == 0)
            return;

        // The && chain stops at the first false step, so export and save run only when storing is
        // allowed. If any step fails, the menu stays open.
        if (null != Main.instance && Main.instance.StatesCanStoreOrSave() && Main.instance.StatesExportScene() && Main.instance.StatesSave(slot))
        {
            Show(false, false);
            this.GetControl("../SettingsMenu").Show(true);
            this.GetControl("../").Show(false, false);
        }
    }

    void Load(int slot)
    {
        if (null != Main.instance && Main.instance.StatesCanLoad(slot))
        {
            slotToLoad = slot;
            this.GetControl("../../Fader").GetComponent<UIFader>().Set(Utils.GetHashPositive("loading"), "faderLoadGame", true);
        }
    }

    public override bool OnUIEvent(string eventName)
    {
        switch (eventName)
        {
            case "faderLoadGame":

                this.Show(false, false);
                this.GetControl<SettingsMenu>("../SettingsMenu").Show(false, false);
                this.GetControl<MainMenu>("../../MainMenu").Show(false, false);
                // LoadGame and ReplaceAutoWithNewSlot both receive the slot recorded by Load.
                Main.instance.LoadGame(slotToLoad);
                Main.instance.ReplaceAutoWithNewSlot(slotToLoad);
                return true;
        }

        return false;
    }

    public override bool OnTapHandler(UIControl reciever, string path, Vector2 pointerPosition)
    {
        if ("Back" == reciever.name)
        {
            Show(false);
            GetControl("../SettingsMenu").Show(true);
            return true;
        }

        // check slot
        int slot;
        // After CompareN matches Slot, the text after those four characters must parse as an
        // integer: Slot3 gives slot 3. Paths that fail the parse are ignored.
        if (Utils.CompareN(path, "Slot") && int.TryParse(path.Substring("Slot".Length), out slot))
        {
            if (saveMode)
                Save(slot);
            else
                Load(slot);
        }

        return true;
    }
}
