/*
 * Holds the product's name, bundle id, version and game type on a component that Awake keeps
 * across scene loads; BundleId reads the instance, so Awake must have run first.
 */
using UnityEngine;

public class ProjectSelector : MonoBehaviour
{
    public enum GameType { BubbleShooter, Other }

    public static ProjectSelector instance;

    public GameType CurrentGameType;
    public int GameAcount;
    public string ProductName;
    public string BundleIdentifier;
    public int VersionCode;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static string BundleId()
    {
        return instance.BundleIdentifier;
    }
}
