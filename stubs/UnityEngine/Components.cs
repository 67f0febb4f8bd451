// A stand-in for the Unity engine: meshes, sprites, the camera, sounds, UI images and texts, and
// navigation agents. Nothing is drawn and no sound is made.
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 min;
        public Vector3 max;
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        /// <summary>
        /// Nothing is lit, so no normals are kept.
        /// </summary>
        public void RecalculateNormals()
        {
        }

        public void RecalculateBounds()
        {
            bounds = new Bounds();
            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 vertex = vertices[i];
                bounds.min = i == 0 ? vertex : new Vector3(Math.Min(bounds.min.x, vertex.x), Math.Min(bounds.min.y, vertex.y), Math.Min(bounds.min.z, vertex.z));
                bounds.max = i == 0 ? vertex : new Vector3(Math.Max(bounds.max.x, vertex.x), Math.Max(bounds.max.y, vertex.y), Math.Max(bounds.max.z, vertex.z));
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public sealed class MeshRenderer : Component
    {
    }

    /// <summary>
    /// A named placeholder: there is no art.
    /// </summary>
    public sealed class Sprite : Object
    {
    }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public string sortingLayerName = "Default";
    }

    /// <summary>
    /// An orthographic camera looking straight down: viewport x runs along world x and viewport y
    /// along world z.
    /// </summary>
    public sealed class Camera : Component
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                GameObject found = GameObject.FindGameObjectWithTag("MainCamera");
                return found == null ? null : found.GetComponent<Camera>();
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 center = transform.position;
            return new Vector3(center.x + (position.x - 0.5f) * 2f * orthographicSize * aspect, center.y - position.z,
                center.z + (position.y - 0.5f) * 2f * orthographicSize);
        }
    }

    /// <summary>
    /// Plays by writing "[sound] NAME"; a sound that does not loop ends with its frame.
    /// </summary>
    public sealed class AudioSource : Component
    {
        public bool loop;
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("[sound] " + name);
        }

        public void PlayDelayed(float delay)
        {
            Play();
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color = Color.white;
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";

        public Transform rectTransform
        {
            get { return transform; }
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// Walks straight to its destination: there is no path finding, and walls do not stop it.
    /// </summary>
    public sealed class NavMeshAgent : Component
    {
        public float speed = 3.5f;
        public bool isStopped;
        public bool updateRotation = true;

        public Vector3 destination { get; set; }

        public float remainingDistance
        {
            get { return Vector3.Distance(transform.position, destination); }
        }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        internal void Move()
        {
            if (isStopped)
            {
                return;
            }
            Vector3 way = destination - transform.position;
            float step = speed * Time.deltaTime;
            transform.position = way.magnitude <= step ? destination : transform.position + way.normalized * step;
        }
    }
}
