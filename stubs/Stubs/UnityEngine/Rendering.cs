// Stand-in for the Unity engine (not rebuilt): rendering, physics, animation and effect types; nothing is drawn or run.
namespace UnityEngine
{
    public class Texture : Object { }

    public class Font : Object { }

    public class AudioClip : Object { }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 center;
        public Vector2 size = Vector2.one;
    }

    public class Animation : Behaviour
    {
        public bool Play() { return true; }
        public void Stop() { }
        public void CrossFade(string animation) { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
