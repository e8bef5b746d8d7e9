// Stand-in for Unity's built-in components and assets (UnityEngine): camera, animator, sprites,
// particles, 2D physics bodies and colliders, audio. Nothing is drawn, simulated or heard: animators
// keep their triggers and bools, bodies keep their velocity, and what is played is recorded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Camera : Component
    {
        public float orthographicSize = 5;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class ParticleSystem : Component
    {
        public int playCount;

        public void Play() => playCount++;
    }

    public class AudioSource : Component
    {
        public readonly List<AudioClip> played = new List<AudioClip>();

        public void PlayOneShot(AudioClip clip, float volumeScale) => played.Add(clip);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        public Bounds bounds => new Bounds(transform.position, size);
    }

    public class Collision2D
    {
        public Collision2D(Collider2D collider) { this.collider = collider; }

        public Collider2D collider { get; }
        public GameObject gameObject => collider.gameObject;
    }

    // No clips are loaded, so the current state has no name: waits for a transition end at once.
    public struct AnimatorStateInfo
    {
        public int fullPathHash;

        public bool IsName(string name) => false;
    }

    public class Animator : Component
    {
        public readonly HashSet<string> triggers = new HashSet<string>();
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public static int StringToHash(string name)
        {
            int hash = 17;
            foreach (char c in name)
                hash = hash * 31 + c;
            return hash;
        }

        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();
    }
}
