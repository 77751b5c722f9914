// Stand-in for the Unity engine's player loop, logs, saved values and web requests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    private static readonly List<(MonoBehaviour owner, IEnumerator steps)> routines = new();
    internal static int frame;

    public static int Coroutines => routines.Count;

    // A scene load, Awake and Start of new behaviours, Update, a step of each coroutine.
    public static void Frame(params KeyCode[] keys)
    {
        SceneManager.LoadPending();
        Input.keys = keys;
        objects.RemoveAll(o => o.IsDestroyed);
        var behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        // Awake runs at the next frame here, for all new behaviours before any Start, whereas
        // Unity calls it as soon as the component is added to an active object.
        behaviours.ForEach(behaviour => behaviour.awoken = behaviour.awoken || Call(behaviour, "Awake"));
        behaviours.ForEach(behaviour => behaviour.started = behaviour.started || Call(behaviour, "Start"));
        // Update reaches disabled and inactive behaviours here too, whereas Unity skips them.
        behaviours.ForEach(behaviour => Call(behaviour, "Update"));
        foreach (var routine in routines.ToList())
            if (routine.owner == null || !(routine.steps.Current is WWW www && !www.isDone) && !routine.steps.MoveNext())
                routines.Remove(routine);
        frame++;
    }

    internal static void StartCoroutine(MonoBehaviour owner, IEnumerator steps)
    {
        if (steps.MoveNext())
            routines.Add((owner, steps));
    }

    public static void Reset()
    {
        objects.ForEach(o => o.destroyed = true);
        routines.Clear();
    }

    private static bool Call(MonoBehaviour behaviour, string message)
    {
        if (behaviour != null)
            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
        return true;
    }
}

public static class Time
{
    /// <summary>
    /// Advances a fixed 0.02 s per frame here, whereas in Unity it follows the real clock.
    /// </summary>
    public static float time => Engine.frame * 0.02f;
}

public enum KeyCode { Escape, Q }

public static class Input
{
    internal static KeyCode[] keys = { };
    public static bool GetKeyDown(KeyCode key) => keys.Contains(key);
}

public static class Random
{
    public static int Range(int min, int max) => System.Random.Shared.Next(min, max);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine(message);
}

// Kept in PlayerPrefs.json in the working directory.
public static class PlayerPrefs
{
    private static readonly Dictionary<string, int> values = File.Exists("PlayerPrefs.json")
        ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText("PlayerPrefs.json")) : new();

    public static int GetInt(string key) => values.GetValueOrDefault(key);

    public static void SetInt(string key, int value)
    {
        // Writes the file at each change, whereas Unity writes on PlayerPrefs.Save or on quit.
        values[key] = value;
        Save();
    }

    public static void DeleteAll()
    {
        values.Clear();
        Save();
    }

    private static void Save() => File.WriteAllText("PlayerPrefs.json", JsonSerializer.Serialize(values));
}

public class WWWForm
{
    internal readonly Dictionary<string, string> fields = new();
    public void AddField(string fieldName, string value) => fields[fieldName] = value;
    public void AddField(string fieldName, int i) => fields[fieldName] = i.ToString();
}

public class WWW
{
    private static readonly HttpClient client = new();
    private readonly Task<string> request;

    public WWW(string url, WWWForm form) => request = Post(url, form);

    public bool isDone => request.IsCompleted;
    public string error => request.Exception?.InnerException.Message;
    public string text => request.Result;

    private static async Task<string> Post(string url, WWWForm form) =>
        await (await client.PostAsync(url, new FormUrlEncodedContent(form.fields))).EnsureSuccessStatusCode().Content.ReadAsStringAsync();
}
