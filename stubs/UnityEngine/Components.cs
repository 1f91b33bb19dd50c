// Stand-in for the game engine's built-in components (UnityEngine): cameras, renderers, colliders, bodies,
// particles and animations. Nothing is drawn or simulated: each keeps the values set on it; a camera projects
// for real and an animation plays for its clip's length in game time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);
        public Vector3 mainTextureScale = new Vector3(1, 1, 0);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = { new Material() };

        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material material
        {
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time;
        public float startWidth;
        public float endWidth;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int cullingMask = -1;

        /// <summary>
        /// The first enabled camera on an active object tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Component component in Engine.ActiveComponents())
                {
                    if (component is Camera camera && camera.enabled && camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The world point at depth z in front of the camera, for x and y from 0 to 1 across the view.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = position.z * (float)Math.Tan(fieldOfView * Math.PI / 360);
            float halfWidth = halfHeight * Screen.width / Screen.height;
            Vector3 local = new Vector3((position.x * 2 - 1) * halfWidth, (position.y * 2 - 1) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }
    }

    /// <summary>
    /// A box of the object's world scale around its position.
    /// </summary>
    public class Collider : Component
    {
        public bool isTrigger;

        public Bounds bounds
        {
            get { return new Bounds(transform.position, transform.lossyScale); }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 velocity;
    }

    public class ParticleEmitter : Component
    {
        public int particleCount;

        public void Emit()
        {
            particleCount++;
        }
    }

    public class ParticleSystem : Component
    {
    }

    public class AnimationClip : Object
    {
        public float length { get; set; }

        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    public class AnimationState
    {
        public float time;
        internal string name;
        internal AnimationClip clip;
    }

    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> states = new List<AnimationState>();
        private float playingUntil = -1;

        public bool isPlaying
        {
            get { return Time.time < playingUntil; }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            states.Add(new AnimationState { name = newName, clip = clip });
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = states.Find(s => s.name == name);
            return state == null ? null : state.clip;
        }

        /// <summary>
        /// Plays the first clip.
        /// </summary>
        public void Play()
        {
            if (states.Count > 0)
            {
                Play(states[0].name);
            }
        }

        public void Play(string name)
        {
            AnimationClip clip = GetClip(name);
            if (clip != null)
            {
                playingUntil = Time.time + clip.length;
            }
        }

        public void Stop()
        {
            playingUntil = -1;
        }

        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return states.GetEnumerator();
        }
    }

    public sealed class AssetBundle : Object
    {
    }

    /// <summary>
    /// A download. There is no content server: it completes after a few frames with an empty bundle.
    /// </summary>
    public class WWW
    {
        private readonly int doneFrame = Engine.FrameCount + 3;
        private AssetBundle bundle;

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW();
        }

        public bool isDone
        {
            get { return Engine.FrameCount >= doneFrame; }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (isDone && bundle == null)
                {
                    bundle = new AssetBundle();
                }
                return bundle;
            }
        }
    }
}
