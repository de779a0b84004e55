// Plain stand-in of Unity's UI and TextMesh Pro components, written from the calls in src/ and example/; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color;
    }

    public class RawImage : Behaviour { public Color color; }

    public class Button : Behaviour { public bool interactable = true; }
}

namespace TMPro
{
    public class TMP_InputField : UnityEngine.Behaviour { public string text = ""; }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}
