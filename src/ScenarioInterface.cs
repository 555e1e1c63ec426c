using Assets.Project.Scripts.Base.Scene.Dialog;
using UnityEngine;

/// <summary>
/// Scenario interface for enum and debug structures, reduce dependency
/// </summary>
public interface ScenarioInterface
{
    /// <summary>
    /// Загрузить по тестовому файлу
    /// </summary>
    bool Load(TextAsset testText);

    /// <summary>
    /// Загрузить по имени
    /// </summary>
    /// <param name="fileName">Имя файла</param>
    /// <returns>false - файл не найден</returns>
    bool Load(string fileName);

    /// <summary>
    /// Выгрузить сценарий
    /// </summary>
    void Unload();

    /// <summary>
    /// dblClick tells a double-click skip apart from a single one.
    /// </summary>
    void SkipCommand(bool dblClick);
};

/// <summary>
/// Интерфейс для работы со строками
/// </summary>
public interface StringsInterface
{
    /// <summary>
    /// Получить строку по ее Id
    /// </summary>
    /// <param name="id">Id строки</param>
    string GetString(int id);

    /// <summary>
    /// Поиск имени объекта
    /// </summary>
    /// <param name="id">Id объекта</param>
    string FindObjectName(int id);

    /// <summary>
    /// Перевести строку на текущий язык
    /// </summary>
    /// <param name="label">Имя перевода</param>
    string TranslateString(string label);

    string StringIDToSoundFilePath(int id);

    void SetFirstString(int id);

    /// <summary>
    /// This takes an index, while GetString takes a string id.
    /// </summary>
    string GetStringByIndex(int index);

    /// <summary>
    /// GetFirstStringIndex and GetLastStringIndex both take an id and return ints; GetStringByIndex
    /// takes an int index.
    /// </summary>
    int GetFirstStringIndex(int id);

    int GetLastStringIndex(int id);
}
