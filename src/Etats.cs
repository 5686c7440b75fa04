/// <summary>
/// Flags of a series, one bit each, combined into an int mask.
/// </summary>
public static class Etats
{
    //Série d'entraînement
    public const int ENTRAINEMENT = 1;
    //Visuel du sens avant l'explosion
    public const int INDIQUE_SENS = 2;
    //Le son dit le sens
    public const int SONORE_SENS = 4;
    //Le son est spatialisé
    public const int SONORE_SPATIALE = 8;
    //Asteroides, dynamites et débris invisibles
    public const int SANS_VISUEL = 16;
}
