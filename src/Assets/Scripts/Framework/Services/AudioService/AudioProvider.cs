/*
 * Loads one clip per Effect in Awake and plays them on demand.
 */
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.AudioService
{
    /// <summary>
    /// Plays the effects through one AudioSource kept across scenes; silent while SFX is off.
    /// </summary>
    public class AudioProvider : Audio, Provider
    {
        private readonly Dictionary<Effect, AudioClip> _clips = new Dictionary<Effect, AudioClip>();
        private AudioSource _source;

        public void Awake()
        {
            var audioObject = new GameObject("Audio");
            Object.DontDestroyOnLoad(audioObject);
            _source = audioObject.AddComponent<AudioSource>();

            foreach (Effect effect in System.Enum.GetValues(typeof(Effect)))
            {
                // Clip paths follow member names, e.g. Effect.CLICK loads the resource
                // "Audio/CLICK". A resource that is not found is stored as null.
                _clips[effect] = Resources.Load<AudioClip>("Audio/" + effect);
            }
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void PlayEffect(Effect effect)
        {
            // The SFX setting is checked on every call, so toggling it affects the next effect
            // without reloading.
            if (!ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX))
            {
                return;
            }

            // PlayOneShot lets an effect overlap others still playing on the same source.
            _source.PlayOneShot(_clips[effect]);
        }
    }
}
