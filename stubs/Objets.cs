// Stand-in for the Unity engine (not Unity's code): objects, components and the prefab clone.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Clones a prefab with its tag, active state, scale and a copy of each component.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject;
            GameObject copie = new GameObject(source.name + "(Clone)");
            copie.tag = source.tag;
            copie.SetActive(source.activeSelf);
            foreach (Component composant in source.composants)
                if (!(composant is Transform))
                    copie.composants.Add(composant.Copier(copie));
            copie.transform.localScale = source.transform.localScale;
            copie.transform.position = position;
            copie.transform.localRotation = rotation;
            return copie as T;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Copier(GameObject go)
        {
            Component copie = (Component)MemberwiseClone();
            copie.gameObject = go;
            return copie;
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> composants = new List<Component>();

        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        /// <summary>
        /// A new object belongs to the active scene.
        /// </summary>
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            SceneManager.GetActiveScene().objets.Add(this);
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component composant in composants)
                if (composant is T trouve)
                    return trouve;
            return null;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T composant = new T();
            composant.gameObject = this;
            composants.Add(composant);
            return composant;
        }

        /// <summary>
        /// Calls the method of that name, public or not, on each component that has it, as the engine does
        /// for Awake, Start, FixedUpdate, Update and the other messages.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component composant in composants.ToArray())
            {
                MethodInfo methode = composant.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (methode != null)
                    methode.Invoke(composant, BindingFlags.DoNotWrapExceptions, null, methode.GetParameters().Length == 0 ? null : new[] { value }, null);
            }
        }
    }
}
