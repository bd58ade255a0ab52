// Stand-in for Unity's UnityEngine.WWW: file:// URLs and local paths load at once; anything else fails, as there is no network.
using System.IO;
using System.Net;

namespace UnityEngine
{
    public class WWW
    {
        byte[] data = new byte[0];

        public WWW(string url)
        {
            string path = url;
            if (path != null && path.StartsWith("file://"))
            {
                path = path.Substring("file://".Length);
            }
            if (path == null || path.Contains("://"))
            {
                error = "Couldn't resolve host name";
            }
            else if (!File.Exists(path))
            {
                error = "Couldn't open file " + path;
            }
            else
            {
                data = File.ReadAllBytes(path);
            }
        }

        public string error;

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(data);
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }
    }
}
