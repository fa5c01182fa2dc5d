// Stand-in for the Unity engine: art assets. None is drawn or played; each keeps the state that
// the scripts read back. A blank asset (the placeholder that Resources answers for art that is not
// written) is a 128x128 transparent texture (a sprite shows one), a 1-second clip, a material with
// a white _Color and a blank _MainTex, a mixer that has the groups asked of it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextureFormat { RGB24, ARGB32 }

    public class Texture : Object
    {
        internal const int PlaceholderSize = 128;

        internal int m_Width = PlaceholderSize;
        internal int m_Height = PlaceholderSize;

        public int width { get { return m_Width; } }

        public int height { get { return m_Height; } }
    }

    /// <summary>Pixels are kept as 8-bit RGBA (so colours read back rounded to 1/255), row 0 at
    /// the bottom; an RGB24 texture reads back opaque.</summary>
    public class Texture2D : Texture
    {
        TextureFormat m_Format = TextureFormat.ARGB32;
        byte[] m_Pixels;     // made on first use: transparent black

        public Texture2D() { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture size must not be negative");
            m_Width = width;
            m_Height = height;
            m_Format = format;
        }

        byte[] Pixels
        {
            get
            {
                if (m_Pixels == null || m_Pixels.Length != m_Width * m_Height * 4) m_Pixels = new byte[m_Width * m_Height * 4];
                return m_Pixels;
            }
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Width == 0 || m_Height == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, m_Width - 1);
            y = Mathf.Clamp(y, 0, m_Height - 1);
            return Read((y * m_Width + x) * 4);
        }

        public Color[] GetPixels()
        {
            var colors = new Color[m_Width * m_Height];
            for (int i = 0; i < colors.Length; i++) colors[i] = Read(i * 4);
            return colors;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            Write((y * m_Width + x) * 4, color);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Width * m_Height)
                throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < m_Width * m_Height; i++) Write(i * 4, colors[i]);
        }

        /// <summary>Copies the active render target (RenderTexture.active, else the screen) into the
        /// texture at (destX, destY). Nothing is drawn, so a target holds the colour its camera last
        /// cleared it to (the screen reads black).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture target = RenderTexture.active;
            Color contents = target != null ? target.m_Contents : Color.black;
            int w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
                for (int i = 0; i < w; i++)
                    SetPixel(destX + i, destY + j, contents);
        }

        /// <summary>Unity uploads the pixels here; they are already where GetPixel reads them.</summary>
        public void Apply() { }

        public byte[] EncodeToPNG() { return Png.Encode(m_Width, m_Height, Pixels, m_Format != TextureFormat.RGB24); }

        /// <summary>A texture from image file data, as WWW.texture makes it; data that is no
        /// readable PNG gives an 8x8 blank texture, as Unity gives a small stand-in image.</summary>
        internal static Texture2D FromImage(byte[] data)
        {
            int w, h;
            byte[] rgba;
            bool alpha;
            if (!Png.TryDecode(data, out w, out h, out rgba, out alpha))
                return new Texture2D(8, 8, TextureFormat.ARGB32, false);
            var texture = new Texture2D(w, h, alpha ? TextureFormat.ARGB32 : TextureFormat.RGB24, false);
            texture.m_Pixels = rgba;
            return texture;
        }

        Color Read(int at)
        {
            byte[] p = Pixels;
            float a = m_Format == TextureFormat.RGB24 ? 1f : p[at + 3] / 255f;
            return new Color(p[at] / 255f, p[at + 1] / 255f, p[at + 2] / 255f, a);
        }

        void Write(int at, Color c)
        {
            byte[] p = Pixels;
            p[at] = ToByte(c.r);
            p[at + 1] = ToByte(c.g);
            p[at + 2] = ToByte(c.b);
            p[at + 3] = m_Format == TextureFormat.RGB24 ? (byte)255 : ToByte(c.a);
        }

        static byte ToByte(float v) { return (byte)Mathf.RoundToInt(Mathf.Clamp01(v) * 255f); }
    }

    /// <summary>A camera's render target. Nothing is drawn into it: it holds the colour that the
    /// camera rendering into it last cleared it to (see Camera.Render).</summary>
    public class RenderTexture : Texture
    {
        internal Color m_Contents = Color.clear;

        /// <summary>Used by the engine for a blank render texture (an unset serialized field).</summary>
        public RenderTexture() { }

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
        }

        public static RenderTexture active { get; set; }

        public int antiAliasing { get; set; } = 1;

        public bool generateMips { get; set; }

        public bool isCubemap { get; set; }

        public bool useMipMap { get; set; }

        /// <summary>Frees the target's memory: what it held is lost.</summary>
        public void Release() { m_Contents = Color.clear; }
    }

    /// <summary>A sprite made from no texture (an art placeholder) has a blank one.</summary>
    public class Sprite : Object
    {
        Texture2D m_Texture;

        /// <summary>A blank sprite shows a blank texture.</summary>
        public Texture2D texture
        {
            get { return m_Texture ?? (m_Texture = new Texture2D { name = name }); }
            private set { m_Texture = value; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture == null ? "Sprite" : texture.name };
        }
    }

    /// <summary>Colours and textures by shader property name. "_Color" is <see cref="color"/> and
    /// "_MainTex" is <see cref="mainTexture"/>; a material has the properties it was made with or
    /// given.</summary>
    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color> { { "_Color", Color.white } };
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture> { { "_MainTex", new Texture2D() } };
        Vector2 m_MainTextureOffset;

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return m_MainTextureOffset; }
            set { m_MainTextureOffset = value; }
        }

        public bool HasProperty(string name) { return m_Colors.ContainsKey(name) || m_Textures.ContainsKey(name); }

        /// <summary>A colour the material does not have reads as clear.</summary>
        public Color GetColor(string name)
        {
            Color c;
            return m_Colors.TryGetValue(name, out c) ? c : Color.clear;
        }

        public void SetColor(string name, Color value) { m_Colors[name] = value; }

        /// <summary>A texture the material does not have reads as null.</summary>
        public Texture GetTexture(string name)
        {
            Texture t;
            return m_Textures.TryGetValue(name, out t) ? t : null;
        }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Colors = new Dictionary<string, Color>(mat.m_Colors);
            m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
            m_MainTextureOffset = mat.m_MainTextureOffset;
        }
    }

    public class AudioClip : Object
    {
        internal float m_Length = 1f;

        /// <summary>Seconds; a blank clip lasts one second.</summary>
        public float length { get { return m_Length; } }
    }

    /// <summary>A blank clip lasts one second and moves nothing. A written clip (an .asset) gives
    /// its length, its curves ("Child/Path: localScale time=value time=value ...", a uniform scale
    /// between its keys) and its events ("time Method": the method is called on the scripts of
    /// the Animation's object when the clip passes that time).</summary>
    public class AnimationClip : Object
    {
        internal float m_Length = 1f;
        internal List<string> m_Curves = new List<string>();
        internal List<string> m_Events = new List<string>();

        /// <summary>Seconds; a blank clip lasts one second.</summary>
        public float length { get { return m_Length; } }

        internal bool HasContent { get { return m_Curves.Count > 0 || m_Events.Count > 0; } }

        /// <summary>Puts the curves' values at the clip's time on the objects under the root.</summary>
        internal void ApplyCurves(Transform root, float time)
        {
            foreach (string curve in m_Curves)
            {
                int colon = curve.LastIndexOf(':');
                string[] parts = curve.Substring(colon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                Transform target = root.Find(curve.Substring(0, colon).Trim());
                if (target == null || parts[0] != "localScale") continue;
                float[][] keys = parts.Skip(1).Select(k => k.Split('=').Select(n => float.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray()).ToArray();
                float value = keys[keys.Length - 1][1];
                if (time <= keys[0][0]) value = keys[0][1];
                else
                    for (int i = 1; i < keys.Length; i++)
                        if (time <= keys[i][0])
                        {
                            value = keys[i - 1][1] + (keys[i][1] - keys[i - 1][1]) * (time - keys[i - 1][0]) / (keys[i][0] - keys[i - 1][0]);
                            break;
                        }
                target.localScale = new Vector3(value, value, value);
            }
        }

        /// <summary>The methods of the events after the time from (not included) up to the time to.</summary>
        internal IEnumerable<string> EventsBetween(float from, float to)
        {
            foreach (string evt in m_Events)
            {
                string[] parts = evt.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                float time = float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
                if (time > from && time <= to) yield return parts[1];
            }
        }
    }

    /// <summary>A controller's states and clips are art (not written): a state lasts one second
    /// and goes back to "Idle" (see Animator). The host gives a scene's controller the transitions
    /// from Idle that the scene's scripts start with a bool parameter, and the lengths and the exit
    /// transitions of the states whose timing the scene's scripts wait on.</summary>
    public class RuntimeAnimatorController : Object
    {
        internal Dictionary<string, string> m_BoolTransitions = new Dictionary<string, string>();
        internal Dictionary<string, string> m_ExitTransitions = new Dictionary<string, string>();
        internal Dictionary<string, float> m_StateLengths = new Dictionary<string, float>();

        /// <summary>At Idle, the bool parameter set true starts the state (for the host).</summary>
        public void AddBoolTransition(string parameter, string state) { m_BoolTransitions[parameter] = state; }

        /// <summary>Once the state has run, the next one starts in place of Idle (for the host).</summary>
        public void AddExitTransition(string state, string next) { m_ExitTransitions[state] = next; }

        /// <summary>The state lasts the given seconds in place of one (for the host).</summary>
        public void SetStateLength(string state, float seconds) { m_StateLengths[state] = seconds; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();

        /// <summary>The groups whose name contains the given path; a blank mixer has every group
        /// asked of it (made on the first ask, the same one after).</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string path = subPath ?? string.Empty;
            AudioMixerGroup[] found = m_Groups.Where(g => g.name.IndexOf(path, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
            if (found.Length > 0) return found;
            var group = new AudioMixerGroup { name = path.Length == 0 ? "Master" : path.Split('/').Last() };
            m_Groups.Add(group);
            return new[] { group };
        }
    }

    public class AudioMixerGroup : Object { }
}
