// Stands in for Unity's UI: Canvas, CanvasGroup, CanvasRenderer and UnityEngine.UI's Image and Text.
// Nothing is laid out or drawn; colours, texts, sprites, materials and meshes are kept.
namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        float mAlpha = 1;
        public float alpha { get { return mAlpha; } set { mAlpha = value; } }
    }

    public class CanvasRenderer : Component
    {
        Material mMaterial;
        Mesh mMesh;
        public void SetMaterial(Material material, Texture texture) { mMaterial = material; }
        public void SetMesh(Mesh mesh) { mMesh = mesh; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        Color mColor = Color.white;
        Material mMaterial;
        public Color color { get { return mColor; } set { mColor = value; } }
        public Material material { get { return mMaterial ??= new Material("Default"); } set { mMaterial = value; } }
    }

    public class Image : Graphic
    {
        Sprite mSprite;
        public Sprite sprite { get { return mSprite; } set { mSprite = value; } }
    }

    public class Text : Graphic
    {
        string mText = "";
        public string text { get { return mText; } set { mText = value; } }
    }
}
