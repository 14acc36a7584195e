// Stand-in for UnityEngine.U2D.SpriteAtlas: each sprite comes from the engine's asset table by its name
// (EngineHost.LoadAsset), a blank placeholder when none was put there.
namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        public Sprite GetSprite(string name) => EngineHost.LoadAsset(name, typeof(Sprite)) as Sprite;
    }
}
