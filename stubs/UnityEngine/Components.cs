// Stand-in for the Unity engine's built-in components and assets (Camera, Renderer, TextMesh,
// sprites, physics, audio). Nothing is drawn, simulated in full or heard: each keeps the state
// the scripts set and does the little they rely on.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // An orthographic camera looking along +z.
    public class Camera : Component
    {
        public float orthographicSize = 5;

        static Camera found;

        /// <summary>
        /// Takes the first active camera whatever its tag, unlike Unity, which returns the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => found != null && found.gameObject.activeInHierarchy ? found : (found = Engine.Live<Camera>().FirstOrDefault());

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                               eye.y + (position.y - Screen.height / 2f) * UnitsPerPixel,
                               eye.z + position.z);
        }

        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0)), new Vector3(0, 0, 1));

        // Whether an object, its position the centre and its scale the size, lies in the view.
        internal bool Sees(Transform t)
        {
            Vector3 eye = transform.position, at = t.position, size = t.lossyScale;
            float halfHeight = orthographicSize, halfWidth = orthographicSize * Screen.width / Screen.height;
            return System.Math.Abs(at.x - eye.x) <= halfWidth + System.Math.Abs(size.x) / 2
                && System.Math.Abs(at.y - eye.y) <= halfHeight + System.Math.Abs(size.y) / 2;
        }
    }

    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Renderer : Component
    {
        internal bool wasVisible;

        public Material material { get; set; } = new Material();

        internal override void CopyFrom(Component original, Dictionary<Object, Object> map) =>
            material = new Material { color = ((Renderer)original).material.color };
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
        {
            base.CopyFrom(original, map);
            sprite = ((SpriteRenderer)original).sprite;
        }
    }

    public class TextMesh : Component
    {
        public string text = "";

        internal override void CopyFrom(Component original, Dictionary<Object, Object> map) => text = ((TextMesh)original).text;
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    // Blank placeholder art: a name and an empty texture.
    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;

        public Texture2D texture { get; } = new Texture2D();
    }

    public class Font : Object
    {
    }

    public static class Resources
    {
        // The project ships no resources.
        public static Object Load(string path) => null;
    }

    public enum ForceMode
    {
        Force
    }

    // No gravity: a force changes the velocity, each physics step moves the body by its velocity
    // and slows it by its drag.
    public class Rigidbody : Component
    {
        public bool isKinematic;
        public float drag;
        internal Vector3 velocity;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic) velocity = velocity + force * Time.fixedDeltaTime;
        }

        internal override void CopyFrom(Component original, Dictionary<Object, Object> map)
        {
            var body = (Rigidbody)original;
            isKinematic = body.isKinematic;
            drag = body.drag;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        internal override void CopyFrom(Component original, Dictionary<Object, Object> map) => enabled = ((Collider)original).enabled;

        internal virtual bool Contains(float x, float y)
        {
            Vector3 at = transform.position, size = transform.lossyScale;
            return System.Math.Abs(x - at.x) <= System.Math.Abs(size.x) / 2 && System.Math.Abs(y - at.y) <= System.Math.Abs(size.y) / 2;
        }
    }

    public class BoxCollider : Collider
    {
    }

    // A sphere of radius 0.5 times the object's scale.
    public class SphereCollider : Collider
    {
        /// <summary>
        /// Only the x and y scale set the radius here, whereas Unity uses the largest of all three
        /// axes.
        /// </summary>
        internal float Radius => System.Math.Max(System.Math.Abs(transform.lossyScale.x), System.Math.Abs(transform.lossyScale.y)) / 2;

        internal override bool Contains(float x, float y)
        {
            Vector3 at = transform.position;
            return (x - at.x) * (x - at.x) + (y - at.y) * (y - at.y) <= Radius * Radius;
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public static class Physics
    {
        // The nearest enabled collider whose outline holds the ray's x, y, leaving out layer 2,
        // "Ignore Raycast", as the default mask does.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // The ray's direction is never used: a collider counts as hit when its outline holds
            // the origin's x and y. Unity instead casts along the direction and reports the first
            // surface met.
            Collider hit = Engine.Live<Collider>()
                .Where(c => c.enabled && c.gameObject.layer != 2 && c.transform.position.z - ray.origin.z <= maxDistance && c.Contains(ray.origin.x, ray.origin.y))
                .OrderBy(c => c.transform.position.z).FirstOrDefault();
            hitInfo = new RaycastHit { transform = hit?.transform };
            return hit != null;
        }

        static readonly bool[,] ignored = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) =>
            ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;

        // Moves the bodies, then pushes apart overlapping spheres on layers that collide; a
        // collider with no body, or a kinematic one, is not pushed.
        internal static void Step()
        {
            foreach (Rigidbody body in Engine.Live<Rigidbody>())
            {
                if (body.isKinematic || body.velocity == Vector3.zero) continue;
                body.transform.position = body.transform.position + body.velocity * Time.fixedDeltaTime;
                body.velocity = body.velocity * System.Math.Max(0, 1 - body.drag * Time.fixedDeltaTime);
            }
            // Only enabled sphere colliders are pushed apart, so box colliders never collide. No
            // collision messages such as OnCollisionEnter are sent, unlike Unity.
            var layers = Engine.Live<SphereCollider>().Where(c => c.enabled).GroupBy(c => c.gameObject.layer).Select(g => g.ToArray()).ToArray();
            for (int l1 = 0; l1 < layers.Length; l1++)
                for (int l2 = l1; l2 < layers.Length; l2++)
                {
                    SphereCollider[] a = layers[l1], b = layers[l2];
                    if (ignored[a[0].gameObject.layer, b[0].gameObject.layer]) continue;
                    for (int i = 0; i < a.Length; i++)
                        for (int k = l1 == l2 ? i + 1 : 0; k < b.Length; k++) Separate(a[i], b[k]);
                }
        }

        static void Separate(SphereCollider a, SphereCollider b)
        {
            bool moveA = Dynamic(a), moveB = Dynamic(b);
            if (!moveA && !moveB) return;
            Vector3 pa = a.transform.position, pb = b.transform.position, d = pb - pa;
            float distance = Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            float overlap = a.Radius + b.Radius - distance;
            if (overlap <= 0) return;
            Vector3 away = distance > 0 ? d / distance : new Vector3(1, 0, 0);
            Vector3 push = away * (moveA && moveB ? overlap / 2 : overlap);
            if (moveA) a.transform.position = pa - push;
            if (moveB) b.transform.position = pb + push;
        }

        static bool Dynamic(Collider c)
        {
            Rigidbody body = c.GetComponent<Rigidbody>();
            return body != null && !body.isKinematic;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    // Plays nothing; it keeps the clip and whether it plays.
    public class AudioSource : Component
    {
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Here isPlaying stays true until Stop, while in Unity it turns false when a clip that
        /// does not loop reaches its end.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }
}
