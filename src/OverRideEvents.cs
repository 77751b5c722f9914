/*
 * Holds the game and map scene names set on the component and returns them through getters, via
 * the instance that Awake sets.
 */
using UnityEngine;

public class OverRideEvents : MonoBehaviour
{
    public static OverRideEvents instance;

    public string GameSceneName;
    public string MapSceneName;

    void Awake()
    {
        instance = this;
    }

    public string GetGameSceneName()
    {
        return GameSceneName;
    }

    public string GetMapSceneName()
    {
        return MapSceneName;
    }
}
