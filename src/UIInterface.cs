using System.Collections.Generic;
using static UI;
using UnityEngine;

/// <summary>
/// Loc intreface of the KQ
/// </summary>
public interface UIInterface
{
    void SetCustomCursor(string spriteName);

    Cursor2 FindCursor(string name);

    void SetShowCursor(bool show);

    bool ShowCursor();

    Vector3 GetCursorPosition();

    void PostEvent(UIEvents eventType, Vector3 pointOnScreen);

    void PostEvent(string eventName);

    void UpdateFocusedObject();

    Font GetFont();

    /// <summary>
    /// Get world extents of the screen, -+ Width, Height. Xmin is -Width, and and etc.
    /// </summary>
    Vector2 GetWorldExtents();

    //Classes
    Interfece Interface();
    InterfeceLeft InterfaceLeft();
    Case Case();
    Star Star();
    Map Map();

    /// <summary>
    /// Окно инфо (имя локации)
    /// </summary>
    void ShowInfo(int textId);

    /// <summary>
    /// Покакать анимацию (6 для всех)
    /// 0(all) - quake effect
    /// 1 - fadeIn
    /// 2 - fadeOut
    /// 3 - фейдер появляется на экран
    /// 4 - фейдер опускается с экрана до нуля
    /// 5 - действие в Star
    /// </summary>
    float ShowAnim(int id);

    /// <summary>
    /// inUIShow defaults to null.
    /// </summary>
    float ShowVideo(string videoName, string inUIShow = null);

    void StopVideo();

    void OpenDialog(List<string> lines);

    void UpdateCase();

    void ScrollCaseToEnd();

    void SetFocusedObject(string text, SceneObject sceneObject = null);

    void LockFocusedObject(bool locked);

    /// <summary>
    /// fadeIn defaults to true.
    /// </summary>
    float SetFader(int textId, string eventName = null, bool fadeIn = true);

    float GetFaderFadeInTime();

    void RemoveFader();

    bool CheckFader();

    void SetCredits();

    void SkipCredits();

    void SkipVideo();

    bool CheckCredits();

    bool CheckVideo();

    void UseStar (Action action);

    void SetAction(Action action);

    /// <summary>
    /// There is an overload without arguments and one taking an object id.
    /// </summary>
    void ValidateAction();

    Action GetAction();

    void LookItem();

    void CutItem ();

    void SelectItem(int itemId);

    /// <summary>
    /// Items are selected either by int id, or by name together with the pointer position.
    /// </summary>
    void SelectItem(string item, Vector2 pointerPosition);

    void ValidateAction(int objectId);

    void ApplyInterface();

    void ShowIntroMenu();
    
    void ShowMainMenu();
    
    void PutBackToInventory();

    int FindFontSize(float constantSize);

    bool GetInHand(int idObject);

    string GetSelectInventory();
    
    void AnimationHints (bool show);

    bool IsHints ();

    void SetHints (bool inShowHint);

    float GetHintFade ();
}
