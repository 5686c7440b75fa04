/*
 * Moves an object along a fixed vector each physics step.
 */
using UnityEngine;

public class DeplacementVecteur : MonoBehaviour
{
    protected Transform tr;

    [Tooltip("Vecteur de deplacement")]
    public Vector2 vecteur;

    [Tooltip("Vitesse de deplacement")]
    public float vitesse;

    void Start()
    {
        tr = GetComponent<Transform>();    
    }

    public void FixedUpdate()
    {
        Vector3 position = tr.position;
        // Each step moves vecteur × vitesse scaled by timeScale, so a zero timeScale freezes the
        // object.
        position.x += vecteur.x * vitesse * Time.timeScale;
        position.y += vecteur.y * vitesse * Time.timeScale;
        tr.position = position;
    }
}
