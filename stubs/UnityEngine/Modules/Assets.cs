// Stand-in for Unity's Texture2D, Sprite and TextAsset (headless: a texture knows its size, no pixels).
using System.Text;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        // Reads the size from PNG bytes (the IHDR chunk); other data leaves the texture as it was.
        internal bool LoadImage(byte[] data)
        {
            byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24) return false;
            for (int i = 0; i < png.Length; i++)
                if (data[i] != png[i]) return false;
            width = BigEndian(data, 16);
            height = BigEndian(data, 20);
            return true;
        }

        static int BigEndian(byte[] d, int at) { return d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect };
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] bytes;

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }
    }
}
