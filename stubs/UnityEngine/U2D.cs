// Stand-in for the Unity engine's sprite atlas (written from the callers, not the engine's code).
using System.Linq;
namespace UnityEngine.U2D;

public class SpriteAtlas : Object
{
    readonly string[] names;
    internal SpriteAtlas(string[] lines) { names = lines.Select(l => l.Trim()).Where(l => l != "" && l[0] != '#').ToArray(); }
    public int spriteCount => names.Length;
    public Sprite GetSprite(string name) => names.Contains(name) ? new Sprite { name = name } : null;
}
