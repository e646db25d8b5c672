/*
 * Saves mouse sensitivity as JSON in gameData.json and key-binding overrides as a raw string in
 * keyBindOverrides.json, both under Application.persistentDataPath. The setters change only the
 * GameData in memory, so Save, or ResetSettings, which saves, must follow for a change to last.
 */
using System;
using System.IO;
using UnityEngine;

public static class SaveSystem
{
    private const float DEFAULT_MOUSE_SENSITIVITY = 0.5f;

    private static string GameDataPath => Path.Combine(Application.persistentDataPath, "gameData.json");
    private static string KeyBindOverridesPath => Path.Combine(Application.persistentDataPath, "keyBindOverrides.json");

    [Serializable]
    public class GameData
    {
        public float mouseSensitivityX = DEFAULT_MOUSE_SENSITIVITY;
        public float mouseSensitivityY = DEFAULT_MOUSE_SENSITIVITY;
    }

    public struct MouseSensitivity
    {
        public float X;
        public float Y;
    }

    public static GameData Load()
    {
        // A missing file gives a fresh GameData with 0.5 on both axes, never null.
        if (!File.Exists(GameDataPath)) return new GameData();
        return JsonUtility.FromJson<GameData>(File.ReadAllText(GameDataPath));
    }

    public static void Save(GameData gameData)
    {
        // Creates the folder first, so the first save into a new data path succeeds.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(GameDataPath, JsonUtility.ToJson(gameData));
    }

    public static MouseSensitivity GetMouseSensitivity(GameData gameData)
    {
        return new MouseSensitivity { X = gameData.mouseSensitivityX, Y = gameData.mouseSensitivityY };
    }

    public static void SetMouseSensitivityX(GameData gameData, float value)
    {
        gameData.mouseSensitivityX = value;
    }

    public static void SetMouseSensitivityY(GameData gameData, float value)
    {
        gameData.mouseSensitivityY = value;
    }

    public static void ResetSettings(GameData gameData)
    {
        gameData.mouseSensitivityX = DEFAULT_MOUSE_SENSITIVITY;
        gameData.mouseSensitivityY = DEFAULT_MOUSE_SENSITIVITY;
        Save(gameData);
    }

    // The key-binding overrides are kept apart from GameData, so that saving the settings never overwrites a rebinding.
    public static string GetKeyBindOverrides()
    {
        // No file gives "", which the override loader takes as no overrides after clearing
        // existing ones.
        if (!File.Exists(KeyBindOverridesPath)) return "";
        return File.ReadAllText(KeyBindOverridesPath);
    }

    public static void SetKeyBindOverride(string json)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(KeyBindOverridesPath, json);
    }
}
