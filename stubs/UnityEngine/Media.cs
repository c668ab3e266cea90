// Stand-in for the Unity engine: audio, sprites, textures, particles and UI, as plain named
// placeholders. Nothing is drawn; a sound that plays prints a line naming its clip.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class AudioClip : Object {
        public AudioClip(string name, float length) {
            this.name = name;
            this.length = length;
        }
        public float length { get; }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        /// <summary>
        /// Volume, pitch and spatialBlend are stored but change nothing here, unlike Unity, where
        /// they shape playback; isPlaying lasts the clip's length whatever the pitch.
        /// </summary>
        public float volume = 1, pitch = 1, spatialBlend;
        float endTime = -1;

        public bool isPlaying => Time.time < endTime;
        public void Play() {
            if (clip == null) {
                return;
            }
            endTime = Time.time + clip.length;
            Console.WriteLine("sound: " + clip.name);
        }
    }

    public class Sprite : Object {
        public Sprite(string name) { this.name = name; }
    }

    public class Texture2D : Object {
        public Texture2D(int width, int height) { }
    }

    public class SpriteRenderer : Component {
        public bool enabled = true;
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component { }
}

namespace UnityEngine.Events {
    public class UnityEvent {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(l => l());
    }
}

namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        public Color color = Color.white;
    }

    public class Image : Graphic { }

    public class Button : Behaviour {
        public Image image;
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}
