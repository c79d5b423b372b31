// Stand-in for the Unity engine (UnityEngine): values, input, application, textures and web requests the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
        /// <summary>
        /// Compares exactly, component by component; Unity's Color equality allows a tiny
        /// difference, so nearly equal colours can match there but not here.
        /// </summary>
        public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color c && c == this; }
        public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }

        /// <summary>
        /// Gives a colour name or a hex code without alpha, such as #FF8000 for (1, 0.5, 0);
        /// Unity's Color.ToString gives RGBA(...) with all four components as numbers.
        /// </summary>
        public override string ToString()
        {
            foreach (var named in new[] { ("black", black), ("white", white), ("red", red), ("green", green), ("blue", blue), ("gray", gray), ("yellow", yellow) })
                if (named.Item2 == this) return named.Item1;
            return "#" + string.Concat(new[] { r, g, b }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")));
        }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Angles are kept exactly as given, so Euler(0, 0, -90).eulerAngles reads back -90 here,
        /// where Unity reads back 270.
        /// </summary>
        public Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) { return new Quaternion { eulerAngles = new Vector3(x, y, z) }; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        /// <summary>
        /// The header text is dropped here; Unity keeps it in a public header field.
        /// </summary>
        public HeaderAttribute(string header) { }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("log: " + message); }
    }

    public static class Application
    {
        /// <summary>
        /// Both paths start empty and can be set here; in Unity they are read-only and filled in by
        /// the engine.
        /// </summary>
        public static string dataPath { get; set; } = "";
        public static string persistentDataPath { get; set; } = "";
        /// <summary>The host would open a browser: the stand-in prints the address.</summary>
        public static void OpenURL(string url) { Console.WriteLine("open url: " + url); }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, KeypadEnter,
        UpArrow, DownArrow, RightArrow, LeftArrow, LeftShift, RightShift, LeftControl, RightControl,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9
    }

    /// <summary>Answers from the keys the host holds this frame.</summary>
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        /// <summary>The host holds these keys from the next frame on (none: all released).</summary>
        public static void Hold(params KeyCode[] keys)
        {
            var now = new HashSet<KeyCode>(keys);
            down = new HashSet<KeyCode>(now.Except(held));
            up = new HashSet<KeyCode>(held.Except(now));
            held = now;
        }

        internal static void EndFrame() { down.Clear(); up.Clear(); }
    }

    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Texture2D : Texture
    {
        internal byte[] png;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D texture, byte[] data)
        {
            try
            {
                using (var bitmap = new System.Drawing.Bitmap(new MemoryStream(data)))
                using (var output = new MemoryStream())
                {
                    bitmap.Save(output, System.Drawing.Imaging.ImageFormat.Png);
                    texture.png = output.ToArray();
                    texture.width = bitmap.Width;
                    texture.height = bitmap.Height;
                }
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public static byte[] EncodeToPNG(this Texture2D texture)
        {
            if (texture.png != null) return texture.png;
            using (var bitmap = new System.Drawing.Bitmap(Math.Max(1, texture.width), Math.Max(1, texture.height)))
            using (var output = new MemoryStream())
            {
                using (var g = System.Drawing.Graphics.FromImage(bitmap)) g.Clear(System.Drawing.Color.White);
                bitmap.Save(output, System.Drawing.Imaging.ImageFormat.Png);
                return output.ToArray();
            }
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// The rect and pivot are ignored here; Unity cuts the sprite from that rect of the texture
        /// and places it around that pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture }; }
    }

    public class WaitForSeconds
    {
        internal float seconds, due;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A web request started at once in the background.</summary>
    public class WWW
    {
        static int inFlight;
        internal static int InFlight => inFlight;
        volatile bool _isDone;
        readonly string url;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Interlocked.Increment(ref inFlight);
            ThreadPool.QueueUserWorkItem(_ => Run(postData, headers));
        }

        public bool isDone => _isDone;
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);

        void Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = postData == null ? "GET" : "POST";
                // Only a Content-Type header is applied here and every other header is dropped;
                // Unity sends all the given headers with the request.
                if (headers != null && headers.TryGetValue("Content-Type", out var type)) request.ContentType = type;
                if (postData != null)
                    using (var body = request.GetRequestStream()) body.Write(postData, 0, postData.Length);
                using (var response = request.GetResponse()) bytes = Read(response);
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                bytes = Read(response);
                error = (int)response.StatusCode + " " + response.StatusDescription;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                _isDone = true;
                Interlocked.Decrement(ref inFlight);
            }
        }

        static byte[] Read(WebResponse response)
        {
            using (var stream = response.GetResponseStream())
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s).Replace("%20", "+"); }
    }
}
