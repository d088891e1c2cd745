// Stand-in for the Unity engine: renderers, Animator, audio, Canvas and CanvasGroup, StaticBatchingUtility.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class Animator : Behaviour
    {
        private Dictionary<string, int> _integers = new Dictionary<string, int>();

        /// <summary>
        /// Only stores the value; Unity's Animator also drives its transitions from it.
        /// </summary>
        public void SetInteger(string name, int value)
        {
            _integers[name] = value;
        }

        public int GetInteger(string name)
        {
            return _integers.TryGetValue(name, out int value) ? value : 0;
        }
    }

    public sealed class AudioClip : Object
    {
    }

    // Playing prints "Play: <clip name>" unless the source is muted.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool mute;

        public void Play()
        {
            Print(clip);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            Print(clip);
        }

        private void Print(AudioClip played)
        {
            if (played != null && !mute && isActiveAndEnabled)
            {
                Console.WriteLine("Play: " + played.name);
            }
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Empty; Unity merges the meshes of the given objects for static batching.
        /// </summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot)
        {
        }
    }
}
