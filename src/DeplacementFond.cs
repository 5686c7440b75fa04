/*
 * Scrolls a background texture horizontally at a constant speed.
 */
using UnityEngine;

public class DeplacementFond : MonoBehaviour
{
    [Tooltip("Vitesse de déplacement d'un fond")]
    public float vitesse;
    
    void Start()
    {
        
    }

    void Update()
    {
        // Wraps to 0–1, e.g. time 12.5 at speed 0.1 gives 0.25.
        float offsetX = Mathf.Repeat(Time.time *vitesse, 1);
		Vector2 offset = new Vector2(offsetX, 0);
		GetComponent<Renderer>().sharedMaterial.SetTextureOffset("_MainTex", offset);
    }
}
