/*
 * Keeps one persistent audio manager across scenes that owns the background music, named sound
 * effects, a saved mute setting and the back-key behaviour. The first instance survives scene
 * loads and collects its child AudioSources by name, while later copies destroy themselves. Mute
 * is loaded from PlayerPrefs in Start, toggled by MuteButton and mirrored onto every registered
 * mute button. Update turns the Escape or Q key into the pause panel in the game scene or the exit
 * panel on the map scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

public class Audio : MonoBehaviour
{
    public static Audio instance;
    /// <summary>
    /// Keyed by child GameObject name. Child names must be unique, because Dictionary.Add throws on
    /// a repeated key.
    /// </summary>
    public Dictionary<string, AudioSource> sounds = new Dictionary<string, AudioSource>();

    public AudioSource GameMusic;

    public bool Mute;
    
    public Sprite[] MuteSprites;
    private List<Button> MuteButtons = new List<Button>();

    /// <summary>
    /// Last Time.time each sound was played, which playSound uses to throttle repeats.
    /// </summary>
    public Dictionary<string, float> soundsPlayTime = new Dictionary<string, float>();

    void Awake()
    {
        // A scene that carries its own copy of this object would otherwise create a second manager
        // next to the one that survived the load.
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;

            foreach (AudioSource soundSource in GetComponentsInChildren<AudioSource>())
            {
                if (soundSource != GameMusic)
                    sounds.Add(soundSource.name, soundSource);
            }
        }
    }

    void Start()
    {
        Mute = PlayerPrefs.GetInt("mute") == 1;

        if (GameMusic != null)
        {
            if (!Mute)
                GameMusic.Play();
            else
                GameMusic.Pause();
        }
    }

    public void MuteButton()
    {
        if (Mute)
        {
            PlayerPrefs.SetInt("mute", 0);
            Mute = false;
            if (GameMusic != null)
            {
                GameMusic.Play();
            }
        }
        else
        {
            PlayerPrefs.SetInt("mute", 1);
            Mute = true;
            if (GameMusic != null)
            {
                GameMusic.Pause();
            }
        }
        
        MuteGraphicsSet();
    }

    public void RegisterToMute(Button btn)
    {
        MuteButtons.Add(btn);
        MuteGraphicsSet();
    }

    private void MuteGraphicsSet()
    {
        // Walks backwards so that removing an entry does not skip the next one. Unity's null check
        // also matches buttons destroyed when their scene unloaded.
        for (int i = MuteButtons.Count-1; i >= 0; i--)
        {
            if(MuteButtons[i]==null)
            {
                MuteButtons.Remove(MuteButtons[i]);
            }
        }
        
        foreach(Button b in MuteButtons)
        {
            // Muted buttons are drawn at 70% opacity.
            b.image.color = Mute ? new Color(1, 1, 1, 0.7f) : Color.white;
        }
    }

    public void playSound(string soundName)
    {
        if (sounds.ContainsKey(soundName) && !Mute)
        {
            if (!soundsPlayTime.ContainsKey(soundName))
                soundsPlayTime.Add(soundName, 0);
                
            // Drops repeats of the same sound within 0.05 seconds. For example, after a play at
            // 2.00, a call at 2.03 is ignored and a call at 2.06 plays.
            if (Time.time - soundsPlayTime[soundName] < 0.05f)
                return;

            soundsPlayTime[soundName] = Time.time;

            // PlayOneShot lets overlapping plays on the same source stack instead of restarting
            // it.
            sounds[soundName].PlayOneShot(sounds[soundName].clip);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Q))
        {
            // The bubble shooter uses fixed scene names and also requires the balls to be ready
            // and the game not over before pausing. Other game types ask OverRideEvents for their
            // scene names.
            if(ProjectSelector.instance.CurrentGameType == ProjectSelector.GameType.BubbleShooter)
            {
                if (SceneManager.GetActiveScene().name == "GameBbl")
                {
                    if (PanelController.instance.PauseGame != null && PanelController.instance.CurrentlyIn == null
                        && BubbleShooter.GridMovement.instance.BallsReady && !BubbleShooter.GameEvents.instance.IsGameOver)
                    {
                        PanelController.instance.PauseGame.Show();
                    }
                }
                else if(SceneManager.GetActiveScene().name == "Map")
                {
                    if (PanelController.instance.CurrentlyIn != PanelController.instance.ExitGame)
                    {
                        // Hands the panel that was open to ExitGame as ShowAfterClose. The check
                        // above keeps the exit panel from being stacked on itself.
                        PanelController.instance.ExitGame.ShowAfterClose = PanelController.instance.CurrentlyIn;
                        PanelController.instance.ExitGame.Show();
                    }
                }
            }
            else
            {
                if (SceneManager.GetActiveScene().name == OverRideEvents.instance.GetGameSceneName())
                {
                    if (PanelController.instance.PauseGame != null && PanelController.instance.CurrentlyIn == null)
                    {
                        PanelController.instance.PauseGame.Show();
                    }
                }
                else if (SceneManager.GetActiveScene().name == OverRideEvents.instance.GetMapSceneName())
                {
                    if (PanelController.instance.CurrentlyIn != PanelController.instance.ExitGame)
                    {
                        PanelController.instance.ExitGame.ShowAfterClose = PanelController.instance.CurrentlyIn;
                        PanelController.instance.ExitGame.Show();
                    }
                }
            }
        }
    }
}
