using UnityEngine;

/// <summary>
/// Plays the test's sound effects on the AudioSource of the object that asks; one per scene.
/// </summary>
public class AsteroidSoundControler : MonoBehaviour
{
    public enum SoundFx
    {
        EXPLO,
        EXPLO_DROITE,
        EXPLO_GAUCHE,
        DEPLAC_GAUCHE,
        DEPLAC_DROITE
    }

    [Tooltip("Un son par SoundFx, dans l'ordre de l'énumération")]
    public AudioClip[] sons;

    private static AsteroidSoundControler instance;

    public static AsteroidSoundControler GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Régler la balance de -100 (gauche) à 100 (droite)
    /// </summary>
    public void SetPan(int pourcent, GameObject go)
    {
        go.GetComponent<AudioSource>().panStereo = pourcent / 100f;
    }

    public void PlaySoundEffect(SoundFx son, GameObject go)
    {
        go.GetComponent<AudioSource>().PlayOneShot(sons[(int)son]);
    }
}
