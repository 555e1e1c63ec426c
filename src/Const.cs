/*
 * Declares the shared enumerations that the rest of the program passes around as integer codes: an
 * error sentinel, animation indices, actions, map parts, UI event kinds, scene states, interface
 * styles and cursor ids.
 */
using UnityEngine;

#region Array
public enum Error
{
    /// <summary>
    /// IndexArrayOut is -1, so it can share an int result with real indices, which cannot be
    /// negative.
    /// </summary>
    IndexArrayOut = -1
}
#endregion

#region База анимаций
public enum AnimationBase
{
    NONE,
    W_N,
    W_NE,
    W_E,
    W_SE,
    W_S,
    W_SW,
    W_W,
    W_NW,
    F,
    FL,
    FR,
    B,
    S_F,
    S_B,
    S_FL,
    S_FR,
    BR,
    BL,
    S_BL,
    S_BR,
    S_F1,
    S_F2,
}
#endregion

#region Available actions
/// <summary>
/// Перечисление возможных действий
/// </summary>
public enum Action
{
    /// <summary>
    /// toWatch is pinned to 0 and each later member counts up by one, so toCut is 27 and toClick
    /// 28; inserting a member in the middle shifts every value after it.
    /// </summary>
    toWatch=0,
    toSpeak,
    toUse,
    toTake,
    toWalk,
    toGive,
    toVich,
    defaultScenarios,
    toWatchP,
    toSpeakP,
    toUseP,
    toTakeP,
    toWalkP,
    toGiveP,
    toWatchV,
    toSpeakV,
    toUseV,
    toTakeV,
    toWalkV,
    toGiveV,
    toWatchA,
    toSpeakA,
    toUseA,
    toTakeA,
    toWalkA,
    toGiveA,
    scenarioInHand,
    //Новые действия
    //Полоска (Узор) Плед - toCut
    toCut,
    //Пуговица - toClick
    toClick
}

#endregion

#region Map
public enum MapPart
{
    MapNone,
    Map1,
    Map15,
    Map2,
    Map3,
    Map4,
    Map5
}

#endregion

#region Interface Area
public enum UIEvents
{
    tapBegin,
    tapEnd,
    tap,
    drag,
    rightMouseDown,
    mouseMove,
    mouseEnter,
    mouseLeave
}

#endregion

#region Scene and strings classes
public enum StatusScene
{
    /// <summary>
    /// Numbering starts at 1, so RUN_SCENARIO is 2 and RUN_DIALOG 3, and the default value 0
    /// matches no named state.
    /// </summary>
    UNLOCK=1,
    RUN_SCENARIO,
    RUN_DIALOG
}
#endregion

public enum UIInterfaceType
{
    //old school cursor
    oldschool,
    //yellow pointer with shadow 
    kiddy
}

/// <summary>
/// With no access modifier this enum is internal to its assembly.
/// </summary>
enum cursorID
{
    No,
    Run1,
    Run2,
    Run3,
    Run4,
    look,
    take,
    talk
}
