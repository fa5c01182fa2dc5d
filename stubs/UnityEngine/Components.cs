// Stand-in for the Unity engine: the built-in components that the scripts drive (sound, camera,
// particles, renderers, colliders, lights, canvases and canvas groups, text meshes). Nothing is
// heard, drawn or simulated: each keeps the state the scripts set and read back, timed on the game
// clock.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>Plays its clip on the real-time clock (Time.unscaledTime, as sound is not slowed by
    /// timeScale): playing from Play until Stop, or until the clip's length has passed unless it
    /// loops; Pause holds the position and UnPause goes on from it.</summary>
    public class AudioSource : Behaviour
    {
        enum State { Stopped, Playing, Paused }

        AudioClip m_Clip;
        AudioMixerGroup m_Output;
        bool m_Loop, m_Mute, m_PlayOnAwake = true;
        float m_Volume = 1f, m_Spread;
        State m_State;
        float m_From;              // position (s) at m_Since while playing
        float m_Since;             // Time.unscaledTime when playing went on from m_From
        float m_Position;          // position while stopped or paused

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (value == m_Clip) return;
                m_Clip = value;
                Stop();
            }
        }

        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public float spread { get { return m_Spread; } set { m_Spread = Mathf.Clamp(value, 0f, 360f); } }

        public AudioMixerGroup outputAudioMixerGroup { get { return m_Output; } set { m_Output = value; } }

        public bool isPlaying
        {
            get
            {
                Advance();
                return m_State == State.Playing;
            }
        }

        /// <summary>The playback position in seconds; set before Play, playing starts from it.</summary>
        public float time
        {
            get
            {
                Advance();
                float t = m_State == State.Playing ? m_From + (Time.unscaledTime - m_Since) : m_Position;
                return m_Loop && m_Clip != null && m_Clip.length > 0f ? t % m_Clip.length : t;
            }
            set
            {
                float t = System.Math.Max(0f, value);
                if (m_State == State.Playing)
                {
                    m_From = t;
                    m_Since = Time.unscaledTime;
                }
                else m_Position = t;
            }
        }

        public void Play()
        {
            if (m_Clip == null) return;
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            Advance();
            m_From = m_State == State.Stopped ? m_Position : 0f;
            m_Since = Time.unscaledTime;
            m_Position = 0f;
            m_State = State.Playing;
        }

        public void Stop()
        {
            m_State = State.Stopped;
            m_Position = 0f;
        }

        public void Pause()
        {
            Advance();
            if (m_State != State.Playing) return;
            m_Position = m_From + (Time.unscaledTime - m_Since);
            m_State = State.Paused;
        }

        public void UnPause()
        {
            if (m_State != State.Paused) return;
            m_From = m_Position;
            m_Since = Time.unscaledTime;
            m_State = State.Playing;
        }

        // A clip that does not loop ends once its length has played.
        void Advance()
        {
            if (m_State != State.Playing || m_Loop || m_Clip == null) return;
            if (m_From + (Time.unscaledTime - m_Since) >= m_Clip.length) Stop();
        }
    }

    public enum CameraClearFlags { SolidColor, Depth, Nothing }

    /// <summary>Keeps its settings. Screen and world points map as an orthographic camera of one
    /// world unit per screen pixel: the screen's centre is on the camera's position, screen x/y run
    /// along the camera's right/up, and z is the distance along its forward.</summary>
    public class Camera : Behaviour
    {
        Color m_BackgroundColor = Color.black;
        CameraClearFlags m_ClearFlags = CameraClearFlags.SolidColor;
        int m_CullingMask = -1;
        float m_Depth;
        float m_FieldOfView = 60f;
        Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
        RenderTexture m_TargetTexture;

        /// <summary>The first enabled camera among the active objects of the scene.</summary>
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); } }

        public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }

        public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }

        public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }

        public float depth { get { return m_Depth; } set { m_Depth = value; } }

        public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = Mathf.Clamp(value, 1e-5f, 179f); } }

        public Rect rect { get { return m_Rect; } set { m_Rect = value; } }

        public RenderTexture targetTexture { get { return m_TargetTexture; } set { m_TargetTexture = value; } }

        /// <summary>Draws nothing; a render texture target is cleared to the background colour
        /// when the camera clears with a solid colour.</summary>
        public void Render()
        {
            if (m_TargetTexture != null && m_ClearFlags == CameraClearFlags.SolidColor)
                m_TargetTexture.m_Contents = m_BackgroundColor;
        }

        /// <summary>Perspective (the default) or orthographic, as the editor sets the camera.</summary>
        public bool orthographic { get; set; }

        /// <summary>Half the height of the world that an orthographic camera sees.</summary>
        public float orthographicSize { get; set; } = 5f;

        // The world's size of one screen pixel at that distance in front of the camera: the
        // vertical field of view (or the orthographic size) spans the screen's height.
        float PixelSize(float distance)
        {
            float halfHeight = orthographic ? orthographicSize : distance * (float)System.Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2f);
            return 2f * halfHeight / Screen.height;
        }

        /// <summary>The point of the world at that screen point, position.z units in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = PixelSize(position.z);
            var offset = new Vector3((position.x - Screen.width / 2f) * unit, (position.y - Screen.height / 2f) * unit, position.z);
            return transform.position + transform.rotation * offset;
        }

        /// <summary>Where the camera shows the point: screen pixels, and z its distance in front of
        /// the camera (negative behind it).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float unit = PixelSize(local.z);
            return new Vector3(local.x / unit + Screen.width / 2f, local.y / unit + Screen.height / 2f, local.z);
        }

        /// <summary>The ray from the camera through the screen point.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
            return new Ray(origin, ScreenToWorldPoint(new Vector3(position.x, position.y, 1f)) - origin);
        }
    }

    public class CanvasGroup : Behaviour
    {
        bool m_BlocksRaycasts = true;

        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }

    /// <summary>A screen-space canvas: those of a higher sortingOrder are drawn, and take touches,
    /// above those of a lower one and above objects under no canvas (0).</summary>
    public class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
    }

    public class Light : Behaviour { }

    /// <summary>There is no physics: a collider has no shape to hit, so its Raycast finds nothing.</summary>
    /// <summary>What a ray hits. A box collider is a box about its object's position (centre and
    /// size in world units, neither turned nor scaled); a capsule, a ball of its radius there; a
    /// mesh collider, the unit box scaled by its object's scale. The texture coordinate of a hit is
    /// where on the box's front (x, y) it lands, 0 to 1.</summary>
    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            float distance;
            hitInfo = default(RaycastHit);
            if (!m_Enabled || !Hit(ray, maxDistance, out distance)) return false;
            hitInfo = new RaycastHit(this, ray.GetPoint(distance));
            return true;
        }

        internal virtual void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 half = transform.localScale * 0.5f;
            min = transform.position - half;
            max = transform.position + half;
        }

        internal virtual bool Hit(Ray ray, float maxDistance, out float distance)
        {
            Vector3 min, max;
            Bounds(out min, out max);
            return Physics.RayEntersBox(ray, maxDistance, min, max, out distance);
        }
    }

    public class CapsuleCollider : Collider
    {
        float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = System.Math.Max(0f, value); } }

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            min = transform.position - Vector3.one * m_Radius;
            max = transform.position + Vector3.one * m_Radius;
        }

        internal override bool Hit(Ray ray, float maxDistance, out float distance)
        {
            Vector3 toCentre = transform.position - ray.origin;
            float along = Vector3.Dot(toCentre, ray.direction);
            float miss = toCentre.sqrMagnitude - along * along;
            distance = along - Mathf.Sqrt(System.Math.Max(0f, m_Radius * m_Radius - miss));
            return miss <= m_Radius * m_Radius && along >= 0f && distance <= maxDistance;
        }
    }

    public class MeshCollider : Collider { }

    public class BoxCollider : Collider
    {
        Vector3 m_Center;
        Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }

        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            min = transform.position + m_Center - m_Size * 0.5f;
            max = min + m_Size;
        }
    }

    /// <summary>Keeps its materials as Unity does: the shared ones until a script asks for
    /// <see cref="material"/> or <see cref="materials"/>, which makes the renderer its own copies
    /// first (a copy of the object starts from the shared ones again). A renderer with no material has
    /// one blank one (its art is not written).</summary>
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials;
        int m_OwnedBy;             // the instance id of the renderer whose own copies m_Materials are; 0 while shared

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        public Material material
        {
            get { return OwnMaterials()[0]; }
        }

        /// <summary>A new array of the renderer's own materials; set it to change them.</summary>
        public Material[] materials
        {
            get { return (Material[])OwnMaterials().Clone(); }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_OwnedBy = GetInstanceID();
            }
        }

        public Material[] sharedMaterials
        {
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                m_OwnedBy = 0;
            }
        }

        Material[] OwnMaterials()
        {
            if (m_Materials == null || m_Materials.Length == 0)
            {
                m_Materials = new[] { new Material { name = name } };
                m_OwnedBy = GetInstanceID();
            }
            if (m_OwnedBy != GetInstanceID())
            {
                for (int i = 0; i < m_Materials.Length; i++)
                {
                    if (m_Materials[i] == null) continue;
                    string shared = m_Materials[i].name;
                    m_Materials[i] = Instantiate(m_Materials[i]);
                    m_Materials[i].name = shared + " (Instance)";
                }
                m_OwnedBy = GetInstanceID();
            }
            return m_Materials;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        Dictionary<int, float> m_BlendShapeWeights = new Dictionary<int, float>();

        public void SetBlendShapeWeight(int index, float value) { m_BlendShapeWeights[index] = value; }
    }

    /// <summary>Emits nothing: alive and playing for its duration (one second) on the game clock
    /// after Play; Pause holds it, Stop ends it. Play, Stop and Pause act on the child systems too
    /// unless told not to. One that plays on awake counts as played from the first time its state
    /// is read while its object is active.</summary>
    public class ParticleSystem : Component
    {
        enum State { Stopped, Playing, Paused }

        float m_Duration = 1f;
        bool m_PlayOnAwake = true;
        bool m_AwakeDone;
        State m_State;
        float m_Start;             // Time.time at which the elapsed time was 0
        float m_PausedElapsed;

        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        public bool isPlaying
        {
            get
            {
                Advance();
                return m_State == State.Playing;
            }
        }

        public bool IsAlive()
        {
            Advance();
            return m_State != State.Stopped;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.m_AwakeDone = true;
                p.m_Start = p.m_State == State.Paused ? Time.time - p.m_PausedElapsed : Time.time;
                p.m_State = State.Playing;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.m_AwakeDone = true;
                p.m_State = State.Stopped;
            }
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.m_AwakeDone = true;
                p.Advance();
                if (p.m_State != State.Playing) continue;
                p.m_PausedElapsed = Time.time - p.m_Start;
                p.m_State = State.Paused;
            }
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        void Advance()
        {
            if (!m_AwakeDone && gameObject != null && gameObject.activeInHierarchy)
            {
                m_AwakeDone = true;
                if (m_PlayOnAwake)
                {
                    m_State = State.Playing;
                    m_Start = Time.time;
                }
            }
            if (m_State == State.Playing && Time.time - m_Start >= m_Duration) m_State = State.Stopped;
        }
    }

    public class TextMesh : Component
    {
        string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value; } }
    }
}
