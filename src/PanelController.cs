/*
 * Tracks the pause and exit panels and the panel shown now, through the instance that Awake sets.
 */
using UnityEngine;

public class PanelController : MonoBehaviour
{
    public static PanelController instance;

    public Panel PauseGame;
    public Panel ExitGame;
    public Panel CurrentlyIn;

    void Awake()
    {
        instance = this;
    }
}
