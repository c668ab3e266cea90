/*
 * Keeps one audio player alive across scene loads and plays clips, given directly or by name,
 * through a pool of 2D AudioSources on its own GameObject. Play takes any source that has stopped
 * playing and adds a new one only when every source is busy, so the pool grows to the largest
 * number of overlapping sounds.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour {
    public AudioClip[] clips;
    public static AudioManager Instance { get; private set; }

    void Awake() {
        // A second copy destroys itself, so the first Instance survives every scene load.
        if(Instance != null) {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);
        Instance = this;
        sources = new List<AudioSource>();
    }
    List<AudioSource> sources;
    public void Play(AudioClip clip, float volume = 1, float pitch = 1) {
        if(clip == null) {
            Debug.LogError("Audio clip not found.");
        }
        AudioSource s = GetSource();
        s.clip = clip;
        s.volume = volume;
        s.pitch = pitch;
        s.Play();
    }
    public void Play(string name, float volume = 1, float pitch = 1) {
        Play(GetClip(name), volume, pitch);
    }
    AudioClip GetClip(string name) {
        // The first clip whose name matches wins; no match returns null.
        for(int i = 0; i < clips.Length; i++) {
            if(clips[i] != null && clips[i].name == name) {
                return clips[i];
            }
        }
        return null;
    }
    AudioSource GetSource() {
        for(int i = 0; i < sources.Count; i++) {
            if(!sources[i].isPlaying) {
                return sources[i];
            }
        }
        //No free sources available
        AudioSource newSource = this.gameObject.AddComponent<AudioSource>();
        // Zero spatial blend makes the source fully 2D.
        newSource.spatialBlend = 0;
        sources.Add(newSource);
        return newSource;
    }
}
