// Stand-in for the Unity engine's UI graphics (written from the callers, not the engine's code).
namespace UnityEngine.UI;

public class Graphic : Behaviour { public virtual Color color { get; set; } = Color.white; }
public class Image : Graphic { public Sprite sprite; public float fillAmount = 1; }
public class Text : Graphic { public string text = ""; }
