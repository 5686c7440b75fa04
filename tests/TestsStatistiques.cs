/*
 * Builds a Statistiques component on its own object and feeds it sounds, explosions and reactions
 * at given times. It then checks reaction times, counts, successes and explosion timings.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules of Statistiques that the jobs rest on.
/// </summary>
public class TestsStatistiques
{
    private static Statistiques Nouvelles()
    {
        GameObject go = new GameObject("Statistiques");
        Statistiques stats = go.AddComponent<Statistiques>();
        // Awake is sent by hand before the component is used.
        go.SendMessage("Awake");
        return stats;
    }

    [Fact]
    public void TempsDepuisLeSignalEtMoyenneDesPremieresReactions()
    {
        Statistiques stats = Nouvelles();
        stats.addSound(1f, Etats.INDIQUE_SENS, true);
        stats.addExplosion(1.5f);
        // Reaction time counts from the signal at 1, not the explosion at 1.5: 1.3 − 1 = 0.3 and
        // 1.6 − 1 = 0.6.
        Assert.Equal(0.3f, stats.addReaction(true, 1.3f), 4);
        Assert.Equal(0.6f, stats.addReaction(false, 1.6f), 4);
        stats.addSound(2f, 0, false);
        stats.addExplosion(2f);
        stats.addReaction(false, 2.5f);
        Assert.Equal(2, stats.getNombreReactions());
        Assert.Equal(1, stats.sommeReussites);
        // The second reaction to the first explosion is not counted; the average takes the first
        // reactions, (0.3 + 0.5) / 2 = 0.4.
        Assert.Equal(0.4f, stats.getMoyenne(), 4);
    }

    [Fact]
    public void EchecsComptesUneSeuleFois()
    {
        Statistiques stats = Nouvelles();
        stats.addExplosion(1f);
        // Two possible failures and then a reaction give one reaction and no success.
        stats.possibleEchec();
        stats.possibleEchec();
        stats.addReaction(true, 1.2f);
        Assert.Equal(1, stats.getNombreReactions());
        Assert.Equal(0, stats.sommeReussites);

        stats.addExplosion(2f);
        stats.addReaction(true, 2.2f);
        // Called twice, the failure takes the success away only once.
        stats.echecDerniereReaction();
        stats.echecDerniereReaction();
        Assert.Equal(0, stats.sommeReussites);
        Assert.Equal(2, stats.getNombreReactions());

        stats.addExplosion(3f);
        // A failure with no reaction still counts as a reaction.
        stats.echecDerniereReaction();
        Assert.Equal(3, stats.getNombreReactions());
    }

    [Fact]
    public void TempsDesDernieresExplosions()
    {
        Statistiques stats = Nouvelles();
        stats.addExplosion(4f);
        Assert.Equal(4f, stats.getTempsDerniereExplosion());
        // With only one explosion the gap is 0; after three it is 7 − 5.5 = 1.5.
        Assert.Equal(0, stats.getTempsEntreDeuxDerniersExplosions());
        stats.addExplosion(5.5f);
        stats.addExplosion(7f);
        Assert.Equal(7f, stats.getTempsDerniereExplosion());
        Assert.Equal(1.5f, stats.getTempsEntreDeuxDerniersExplosions());
    }
}
