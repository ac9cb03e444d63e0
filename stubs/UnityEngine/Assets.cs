// Stands in for Unity's asset types. No art or data files exist outside Unity: a sprite or
// texture is a blank placeholder, and a text asset holds the text it is made with.
namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { }
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset(string text) { _text = text; }

        public string text { get { return _text; } }
    }

    public class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public class ParticleSystem : Component { }
}
