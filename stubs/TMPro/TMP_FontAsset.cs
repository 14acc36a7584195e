// Stand-in for TMPro.TMP_FontAsset: a font asset holds nothing here (no glyphs are rendered).
namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.ScriptableObject { }
}
