// Stand-in for UnityEngine.Networking: download handlers, which keep a UnityWebRequest's answer (text, bytes, a texture).
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        byte[] m_Data;
        internal DownloadHandler() { }

        internal string error { get; private set; }
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : new UTF8Encoding(false).GetString(m_Data).TrimStart('\uFEFF');

        // Takes the body; false (with error set) when it cannot be turned into what the handler gives.
        internal bool Receive(byte[] body)
        {
            m_Data = body;
            error = Decode(body);
            return error == null;
        }

        internal virtual string Decode(byte[] body) => null;
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;
        public DownloadHandlerTexture() { }
        public DownloadHandlerTexture(bool readable) { }

        /// <summary>The image as a Texture2D of its size (its pixels stay blank; see Texture2D.LoadImage).</summary>
        public Texture2D texture => m_Texture;

        internal override string Decode(byte[] body)
        {
            var t = new Texture2D(2, 2);
            if (!t.LoadImage(body)) return "Failed to decode texture";
            m_Texture = t;
            return null;
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www.downloadHandler is DownloadHandlerTexture d) return d.texture;
            throw new InvalidOperationException("The UnityWebRequest has no DownloadHandlerTexture.");
        }
    }
}
