/*
 * Resets the explosion flag and returns the object to the pool.
 */
using UnityEngine;

public class ControleExplosion : MonoBehaviour
{
    public void explosionTerminee()
    {
        GetComponent<Animator>().SetBool("exploser", false);
        ReserveGameObjects.getInstance().rendre(gameObject);
    }
}
