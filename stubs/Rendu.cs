// Stand-in for the Unity engine (not Unity's code): sprites, animation, particles, colliders and sound, with
// no renderer, physics or mixer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> decalages = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string name, Vector2 value) { decalages[name] = value; }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 decalage;
            decalages.TryGetValue(name, out decalage);
            return decalage;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
    }

    public class SpriteRenderer : Renderer
    {
    }

    /// <summary>
    /// Keeps its parameters; each clone has its own.
    /// </summary>
    public class Animator : Component
    {
        private Dictionary<string, bool> parametres = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) { parametres[name] = value; }

        public bool GetBool(string name)
        {
            bool valeur;
            parametres.TryGetValue(name, out valeur);
            return valeur;
        }

        internal override Component Copier(GameObject go)
        {
            Animator copie = (Animator)base.Copier(go);
            copie.parametres = new Dictionary<string, bool>(parametres);
            return copie;
        }
    }

    /// <summary>
    /// Stops half a second of game time after Play.
    /// </summary>
    public class ParticleSystem : Component
    {
        private float fin;

        public void Play() { fin = Time.time + 0.5f; }

        public bool isStopped { get { return Time.time >= fin; } }
    }

    public class Collider2D : Component
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// The speaker: prints each clip it plays, with its pan from -1 (left) to 1 (right).
    /// </summary>
    public class AudioSource : Component
    {
        public float panStereo;

        public void PlayOneShot(AudioClip clip)
        {
            Console.WriteLine("♪ " + clip.name + " pan " + panStereo.ToString("0.00"));
        }
    }
}
