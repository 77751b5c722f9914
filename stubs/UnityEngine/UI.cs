// Stand-in for the Unity engine's UI members that the project calls.
namespace UnityEngine.UI;

public class Image : Behaviour
{
    public Color color = Color.white;
}

public class Button : Behaviour
{
    public Image image => GetComponent<Image>();
}

public class Text : Behaviour
{
    public string text;
}
