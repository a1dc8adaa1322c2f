using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects and music by their path under Resources; a sound with no file is skipped.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Each Awake overwrites Instance, so the most recently awakened manager is the one reached,
    /// and DontDestroyOnLoad keeps it across scene loads.
    /// </summary>
    public static AudioManager Instance;

    /// <summary>
    /// One source per music path, so different tracks can play at once, and replaying a path
    /// restarts its own source.
    /// </summary>
    readonly Dictionary<string, AudioSource> music = new Dictionary<string, AudioSource>();
    /// <summary>
    /// Pool of effect sources that grows only when every source is busy and never shrinks.
    /// </summary>
    readonly List<AudioSource> effects = new List<AudioSource>();

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlaySoundEffect(string path, float volume = 1, float sfxDelay = 0)
    {
        // Resources.Load gives null when no clip exists at the path, so nothing plays.
        var clip = Resources.Load<AudioClip>(path);
        if (clip != null)
        {
            Play(clip, volume, sfxDelay);
        }
    }

    public void PlaySoundEffect(AudioClip clip)
    {
        if (clip != null)
        {
            Play(clip, 1, 0);
        }
    }

    void Play(AudioClip clip, float volume, float delay)
    {
        // A finished source is reused before a new one is added.
        var source = effects.Find(s => !s.isPlaying);
        // With three sources all playing, a fourth is added and kept for reuse.
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            effects.Add(source);
        }
        source.clip = clip;
        source.volume = volume;
        source.loop = false;
        // A zero or negative delay plays at once.
        if (delay > 0)
        {
            source.PlayDelayed(delay);
        }
        else
        {
            source.Play();
        }
    }

    public void PlayMusic(string path, float volume = 1, bool loop = true)
    {
        var clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            return;
        }
        if (!music.TryGetValue(path, out var source))
        {
            music[path] = source = gameObject.AddComponent<AudioSource>();
        }
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.Play();
    }

    public void StopMusicByPath(string path)
    {
        // A path that was never played is ignored.
        if (music.TryGetValue(path, out var source))
        {
            source.Stop();
        }
    }

    /// <summary>Stops every effect, and the music too unless keepMusic.</summary>
    public void StopAll(bool keepMusic = false)
    {
        foreach (var source in effects)
        {
            source.Stop();
        }
        // With keepMusic true, only effects stop.
        if (!keepMusic)
        {
            foreach (var source in music.Values)
            {
                source.Stop();
            }
        }
    }
}
