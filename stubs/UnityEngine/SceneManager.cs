// Stand-in for the Unity engine's scene loading, at the next frame, by the host's builders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public record struct Scene(string name);

public static class SceneManager
{
    public static readonly Dictionary<string, Action> sceneBuilders = new();
    private static string active;
    private static string pending;

    public static Scene GetActiveScene() => new(active);

    public static void LoadScene(string sceneName) => pending = sceneName;

    internal static void LoadPending()
    {
        if (pending == null)
            return;
        (active, pending) = (pending, null);
        foreach (GameObject root in Engine.objects.Where(o => !o.persistent && o.transform.parent is null))
            Object.Destroy(root);
        // An unknown name still clears the scene here, whereas Unity refuses to load it.
        sceneBuilders.GetValueOrDefault(active)?.Invoke();
    }
}
