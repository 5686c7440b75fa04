using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Object pool keyed by tag; each kind is grown by its increment whenever it runs out.
/// </summary>
public class ReserveGameObjects : MonoBehaviour
{
    [Tooltip("Référence vers le Prefab Asteroide")]
    public GameObject refPrefabAsteroide;

    [Tooltip("Référence vers le Prefab Dynamite")]
    public GameObject refPrefabDynamite;

    [Tooltip("Référence vers le Prefab Explosion")]
    public GameObject refPrefabExplosion;

    private Dictionary<string, Queue<GameObject>> disponibles;
    private Dictionary<string, List<GameObject>> utilises;

    private Dictionary<string, GameObject> prefabs;
    private Dictionary<string, int> increments;
    private static ReserveGameObjects instance;
    
    public static ReserveGameObjects getInstance()
    {
        return instance;
    }

    /// <summary>
    /// The keys must match the prefabs' tags, since rendre files an object under go.tag.
    /// </summary>
    private static readonly string[] TYPES = new string[]{"asteroide", "dynamite", "explosion"};

    [Tooltip("Incrément d'Asteroides")]
    public int incrementAsteroide=15;

    [Tooltip("Incrément de dynamites")]
    public int incrementDynamite=5;

    [Tooltip("Incrément d'explosions")]
    public int incrementExplosion=1;

    private void Awake()
    {
        // The last Awake wins; callers that run before this Awake get null from getInstance.
        instance = this;
        prefabs = new Dictionary<string, GameObject>();
        prefabs["asteroide"] = refPrefabAsteroide;
        prefabs["dynamite"] = refPrefabDynamite;
        prefabs["explosion"] = refPrefabExplosion;
        increments = new Dictionary<string, int>();
        increments["asteroide"] = incrementAsteroide;
        increments["dynamite"] = incrementDynamite;
        increments["explosion"] = incrementExplosion;
        disponibles = new Dictionary<string, Queue<GameObject>>();
        utilises = new Dictionary<string, List<GameObject>>();
        foreach (string type in TYPES)
        {
            disponibles[type] = new Queue<GameObject>();
            utilises[type] = new List<GameObject>();
            augmenterCapacite(type);
        }
    }

    /// <summary>
    /// Retourner le nombre d'objet utilisé d'un type
    /// </summary>
    /// <returns>Le nombre d'objets utilisés</returns>
    public int nombreUtilises(string type)
    {
        return utilises[type].Count;
    }

    /// <summary>
    /// Augmentation de la capacité de stokage pour le type demandé
    /// </summary>
    private void augmenterCapacite (string type)
    {
        for (int i = 0; i < increments[type]; i++)
        {
            GameObject go = Instantiate(prefabs[type], Vector3.zero, Quaternion.identity);
            go.SetActive(false);
            disponibles[type].Enqueue(go);
        }
    }

    /// <summary>
    /// Changer le status d'utilisation d'un gameobject en fonction de son tag
    /// </summary>
    /// <returns>L'objet utilisé</returns>
    private GameObject utiliser(string type)
    {
        // Grows by a whole increment rather than one object at a time.
        if (disponibles[type].Count == 0)
            augmenterCapacite(type);
        GameObject go = disponibles[type].Dequeue();
        go.SetActive(true);
        utilises[type].Add(go);
        return go;
    }

    /// <summary>
    /// Obtenir un objet de la reserve
    /// </summary>
    /// <param name="type">le tag de l'objet voulu</param>
    /// <param name="position">La position de l'objet</param>
    /// <returns>L'objet demandé</returns>
    public GameObject obtenir (string type, Vector3 position)
    {
        GameObject go = utiliser (type);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Obtenir un objet de la reserve
    /// </summary>
    /// <param name="type">le tag de l'objet voulu</param>
    /// <param name="position">La position de l'objet</param>
    /// <param name="scale">L'échelle de l'objet</param>
    /// <returns>L'objet demandé</returns>
    public GameObject obtenir (string type, Vector3 position, float scale)
    {
        GameObject go = utiliser (type);
        go.transform.position = position;
        go.transform.localScale = new Vector3(scale, scale, 1);
        return go;
    }

    /// <summary>
    /// Obtenir un objet de la reserve
    /// </summary>
    /// <param name="type">le tag de l'objet voulu</param>
    /// <param name="position">La position de l'objet</param>
    /// <param name="rotation">L'angle de l'objet</param>
    /// <param name="scale">L'échelle de l'objet</param>
    /// <returns>L'objet demandé</returns>
    public GameObject obtenir (string type, Vector3 position, Quaternion rotation, float scale)
    {
        GameObject go = utiliser (type);
        go.transform.position = position;
        go.transform.localRotation = rotation;
        go.transform.localScale = new Vector3(scale, scale, 1);
        return go;
    }

    /// <summary>
    /// Retourner un objet dans la réserve
    /// </summary>
    public void rendre (GameObject go)
    {
        // Resets scale and rotation so the next obtenir without them starts from the identity.
        go.SetActive(false);
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;
        // Calling this twice on the same object queues it twice in the free queue.
        disponibles[go.tag].Enqueue(go);
        utilises[go.tag].Remove(go);
    }

    /// <summary>
    /// Libérer tous les objets utilisés
    /// </summary>
    public void Reinitialiser()
    {
        foreach (string type in TYPES)
            liberer(type);
    }

    /// <summary>
    /// Libérer tous les objets utilisés d'un type
    /// </summary>
    public void liberer(string type)
    {
        // Like rendre, resets scale and rotation.
        foreach (GameObject go in utilises[type])
        {
            go.SetActive(false);
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            disponibles[type].Enqueue(go);
        }
        utilises[type].Clear();
    }
}
