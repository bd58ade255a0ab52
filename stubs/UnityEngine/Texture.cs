// Stand-in for Unity's UnityEngine.Texture and Texture2D: a size and pixels kept in memory, never drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int w;
        internal int h;

        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            w = width;
            h = height;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (pixels == null)
            {
                pixels = new Color[w * h];
            }
            if (x >= 0 && y >= 0 && x < w && y < h)
            {
                pixels[y * w + x] = color;
            }
        }

        public void Apply()
        {
        }

        // Takes the size from a PNG header; other data leaves the texture as it was.
        internal void LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
            {
                return;
            }
            w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            pixels = null;
        }
    }
}
