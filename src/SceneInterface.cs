/*
 * Declares what a scene implementation must offer the rest of the program: moving, turning and
 * ordering scene objects by integer id, running scenarios and dialogs, holding a StatusScene
 * state, managing named controllers, finding scene objects, switching map parts, and exporting or
 * importing object state through lists. The members have no bodies here, so all behaviour comes
 * from the implementing class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Project.Scripts.Base.Scene;
using Assets.Project.Scripts.Base.Scene.Dialog;

/// <summary>
/// Interface for scene-class
/// </summary>
public interface SceneInterface
{
    void SetQuake(int waitTime);

    void Turn(int objectId, int direction);

    void SpeakBegin(int objectId);

    void SpeakEnd(int objectId);

    float SetMove(int objectId, int toObjectId);

    float SetMove(int objectId, float x, float y);

    /// <summary>
    /// jumpToEnd defaults to false, so Stop(id) is the same call as Stop(id, false).
    /// </summary>
    void Stop(int objectId, bool jumpToEnd = false);

    void SetPos(int objectId, float x, float y);

    void Jump(int objectId, int toObjectId);

    void SortTo(int objectId, int toObjectId);

    void BaseAction(int objectId, int idAnimation);

    void OnEndScenario();

    void RunDialog(int idDialog);

    bool IsPlayScenario();

    AudioClip FindScenarioClip(int id);

    void OnUserClicksDialog(int line);

    StatusScene GetStatus();

    void SetStatus(StatusScene state);

    SceneObject TraceScene(Vector2 pointInWorldSpace, bool extendedTest);

    void MoveToPoint(Vector3 cursorPosition);

    #region Controllers
    /// <summary>
    /// Если контроллер расположен от этого класса ниже, то активация возможна.
    /// </summary>
    /// <param name="name">Имя контроллера</param>
    /// <returns> false - контроллер не найден</returns>
    bool SetActiveController(string name);

    string GetActiveController();

    /// <summary>
    /// Узнать, есть ли контроллер.
    /// </summary>
    /// <param name="name">Имя контроллера</param>
    bool FindController(string name);

    /// <summary>
    /// Вернуть контроллер для установки его свойств.
    /// </summary>
    ControllerObject GetController(string name);

    ControllerObject GetController(int objectId);

    /// <summary>
    /// Активировать скрипт
    /// </summary>
    void SetupActiveController();

    void SetActiveControllerName(string name);

    string GetActiveControllerName();

    #endregion

    bool PlayScenario(string playScenario);

    /// <summary>
    /// itemName defaults to null, so ExecuteScenario(action, name) binds to this name overload; the
    /// objectId overload below has no default and needs itemName passed explicitly.
    /// </summary>
    bool ExecuteScenario(Action currentAction, string objectName, string itemName = null);

    string ExecuteScenarioStr(Action currentAction, string objectName, string itemName);

    bool ExecuteScenario(Action currentAction, int objectId, string itemName);

    /// <summary>
    /// strings is passed by ref, so an implementation may add to the caller's list or replace it
    /// with another list.
    /// </summary>
    void GatherActions(string objectName, ref List<string> strings);

    List<PolygonCollider2D> GetZoneColliders();

    string GetLocationName();

    void ZOrderSort();

    int getZPos(int key);

    void setZPos(int key, int value);

    void setLayer(int nameHash, int layer);

    AudioClip GetSoundEffect();

    AudioClip GetMusic();

    Dialogs Dialogs();

    bool isSkin(int controllerId, string nameSkin);

    bool LoadSkin(int controllerId, string nameSkin);

    bool RegenerateCollider(int controllerId);

    /// <summary>
    /// Because this public GetEnumerator exists, foreach can run directly over a SceneInterface
    /// value; the enumerator is non-generic, so each element comes out typed as object and needs a
    /// cast.
    /// </summary>
    System.Collections.IEnumerator GetEnumerator();

    SceneObject FindSceneObject(int objectId);

    SceneObject FindSceneObjectTrue(int objectId);

    SceneObject[] FindSceneObjects(int objectId);

    Vector2 GetPosController();

    float GetWidthBackground();

    bool IsFloatingCamera();

    SceneMap MapLocation
    {
        get;
    }

    /// <summary>
    /// MapLocation and ZoomObjects have only getters here, so callers cannot reassign them through
    /// this interface, although nothing here prevents changing the elements of the returned array.
    /// </summary>
    SceneZoom[] ZoomObjects
    {
        get;
    }

    MapPart GetCurrentMap();

    bool SetCurrentMap(MapPart map);

    /// <summary>
    /// The Export methods take their lists by ref, so an implementation may fill or replace them;
    /// the Import methods take them by value, so they can read or alter list contents but cannot
    /// swap the caller's reference.
    /// </summary>
    void ExportXY(ref List<float> xy);

    void ImportXY(List<float> xy);

    void Export(ref List<int> sceneObjects);

    void Import(List<int> sceneObjects);

    void ExportMult(ref List<int> sceneMult, ref List<int> loopMult);

    void ImportMult(List<int> sceneMult, List<int> loopMult);

    void ApplyInterface();
    
    void ApplyVolume();
    
    void StopAllConstrollers();
    
    void ReleaseShape();
    
    void GenerateShape(SceneObject sceneObject, Texture2D texture);
    
    void delineationSetDefault(string name);

    Vector2 GetCameraZone(int id);

    int GetInventoryID();

    void ChangeCursor(int idObject, int idCursor);

}
