// Stand-in for Unity's engine: camera, sprites, lines, particles, sound and the UI. None of them draws or plays:
// they keep what the game sets, so that it can be read.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        // An orthographic camera whose width is its height times the screen's aspect
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            // The camera is taken as unrotated here, unlike Unity, which maps the point through
            // the camera's full transform.
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            return new Vector3(c.x + (2 * position.x / Screen.width - 1) * w, c.y + (2 * position.y / Screen.height - 1) * h, c.z + position.z);
        }
    }

    // A blank placeholder with a name
    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Behaviour
    {
        /// <summary>
        /// Widths and points are dropped, so nothing can read them back, where Unity's LineRenderer
        /// keeps them for drawing.
        /// </summary>
        public void SetWidth(float start, float end) { }
        public void SetPositions(Vector3[] positions) { }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    // A silent placeholder with a name and a length in seconds
    public class AudioClip : Object
    {
        public float length;

        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    // Editor drawing: nothing to do
    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1;
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp(value, 0, 1); }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }
}
