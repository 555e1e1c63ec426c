/// <summary>
/// Интерфейс для класса аудио, использовать для просчета длительности звука
/// </summary>
public interface AudioInterface
{
    /// <summary>
    /// Установка звука по id
    /// </summary>
    /// <param name="soundId">Id звука</param>
    /// <returns>Длительность звука (если есть), сек</returns>
    float Set(int soundId);

    /// <summary>
    /// Уничтожить объект
    /// </summary>
    void Remove();

    /// <summary>
    /// Применить новую громкость
    /// </summary>
    void ApplyVolume();
}

/// <summary>
/// Интерфейс для класса речевого сопровождения
/// </summary>
public interface SpeakInterface
{
    /// <summary>
    /// Установка окна
    /// </summary>
    /// <param name="objectId">Идентификатор объекта</param>
    /// <param name="textId">Идентификатор текста</param>
    /// <returns>-1 - Ошибка установки</returns>
    float Set(int objectId, int textId, int echo = 0, int inName = -1, int settingsIndex = -1);
    
    void Remove();
    
    void ApplyVolume();

    /// <summary>
    /// This lets a caller check for the end of speech without relying on the length returned by
    /// Set.
    /// </summary>
    bool IsPlaying();
}

/// <summary>
/// Интерфейс для класса субтитров
/// </summary>
public interface SubtitlesInterface
{
    /// <summary>
    /// The length arguments default to 0f, so callers may omit them.
    /// </summary>
    void Set(int objectId, int textLabel, float lengthSpeak = 0f);
    void SetT(int textLabel, float lengthSpeakVal = 0f);
    void Remove();
    int Length();
    void SetAlign(bool top);
}
