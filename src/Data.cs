/// <summary>
/// Données communes de l'application
/// </summary>
public static class Data
{
    /// <summary>
    /// The stages of the application; each one's name is its scene's name.
    /// </summary>
    public enum StageId
    {
        MENU,
        ASTEROIDES
    }
}
