// Stands in for Unity's WWW download. The game only fetches Facebook profile pictures with it,
// and nothing is drawn outside Unity, so no request is made: the download is done at once, and
// LoadImageIntoTexture leaves the texture blank.
namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        public WWW(string url) { }

        public override bool keepWaiting { get { return false; } }

        public void LoadImageIntoTexture(Texture2D texture) { }

        public void Dispose() { }
    }
}
