// Stand-in for the Unity engine's scene loading: the host registers a builder for each scene.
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

    // It loads at the start of the next frame.
    public static void LoadScene(string sceneName) => pending = sceneName;

    internal static void LoadPending()
    {
        if (pending == null)
            return;
        (active, pending) = (pending, null);
        foreach (GameObject root in Engine.objects.Where(o => !o.persistent && o.transform.parent is null))
            Object.Destroy(root);
        sceneBuilders.GetValueOrDefault(active)?.Invoke();
    }
}
