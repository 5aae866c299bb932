// Stand-in for the Unity engine's immediate-mode GUI and its WWW request. GUI draws nothing: a
// button is pressed when the pointer is released inside it in that frame, and what was drawn in
// the last frame is kept for the host to print. WWW finishes its request before it returns.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;

namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleLeft
    }

    public class GUIContent
    {
        public Texture image;
        public string text;
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public Font font;
        public bool richText;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            font = other.font;
            richText = other.richText;
            alignment = other.alignment;
            normal = new GUIStyleState { background = other.normal.background, textColor = other.normal.textColor };
            hover = new GUIStyleState { background = other.hover.background, textColor = other.hover.textColor };
            active = new GUIStyleState { background = other.active.background, textColor = other.active.textColor };
        }
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle();
    }

    public static class GUI
    {
        // What the last frame drew: "button" or "label", its rectangle (origin top-left), its text.
        public static readonly List<(string kind, Rect rect, string text)> drawn = new List<(string, Rect, string)>();

        public static GUISkin skin { get; } = new GUISkin();

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            drawn.Add(("button", position, content.text));
            float x = Input.mousePosition.x, y = Screen.height - Input.mousePosition.y;
            return Input.GetButtonUp("Fire1") && x >= position.x && x <= position.x + position.width
                && y >= position.y && y <= position.y + position.height;
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style) => drawn.Add(("label", position, content.text));
    }

    // An http(s) URL is fetched with a GET; a local path or file:// URL is read from disk.
    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(10) };

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                {
                    using HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                    bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                else
                {
                    bytes = File.ReadAllBytes(url.StartsWith("file://") ? new System.Uri(url).LocalPath : url);
                }
            }
            catch (System.Exception e) when (e is HttpRequestException || e is IOException || e is System.Threading.Tasks.TaskCanceledException)
            {
                error = e.Message;
            }
        }

        public bool isDone => true;
        public byte[] bytes { get; }
        public int bytesDownloaded => bytes?.Length ?? 0;
        public string text => bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes);
        public string error { get; }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }
}
