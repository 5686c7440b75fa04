using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Records each explosion with its cue and its reaction, counts the successes and writes the
/// results at the end of the test; one per scene, so each load of the stage starts from zero.
/// </summary>
public class Statistiques : MonoBehaviour
{
    /// <summary>
    /// Une explosion, son signal et la réaction qu'elle a reçue
    /// </summary>
    private class Explosion
    {
        public int etat;
        public bool droite;
        public float tempsSon;
        public float temps;
        //Réaction ou réaction manquée
        public bool repondue;
        //Temps de réaction depuis le signal, null si manquée
        public float? reaction;
        public bool reussite;
    }

    private static Statistiques instance;

    public static Statistiques getInstance()
    {
        return instance;
    }

    public bool demarre { get; set; }

    /// <summary>
    /// Nombre d'explosions dont la réaction est une réussite
    /// </summary>
    public int sommeReussites
    {
        get
        {
            int nombre = 0;
            foreach (Explosion explosion in explosions)
                if (explosion.reussite)
                    nombre++;
            return nombre;
        }
    }

    private List<Explosion> explosions;

    //Dernier signal, repris par l'explosion suivante
    private float tempsSon;
    private int etatSon;
    private bool droiteSon;

    private void Awake()
    {
        instance = this;
        explosions = new List<Explosion>();
    }

    /// <summary>
    /// Noter le signal de la prochaine explosion, d'où se mesure le temps de réaction
    /// </summary>
    public void addSound(float temps, int etat, bool droite)
    {
        tempsSon = temps;
        etatSon = etat;
        droiteSon = droite;
    }

    public void addExplosion(float temps)
    {
        Explosion explosion = new Explosion();
        explosion.etat = etatSon;
        explosion.droite = droiteSon;
        explosion.tempsSon = tempsSon;
        explosion.temps = temps;
        explosions.Add(explosion);
    }

    public int getTotalExplosions()
    {
        return explosions.Count;
    }

    public float getTempsDerniereExplosion()
    {
        return explosions.Count == 0 ? 0 : explosions[explosions.Count - 1].temps;
    }

    public float getTempsEntreDeuxDerniersExplosions()
    {
        return explosions.Count < 2 ? 0 : explosions[explosions.Count - 1].temps - explosions[explosions.Count - 2].temps;
    }

    /// <summary>
    /// Only the first reaction to the latest explosion counts; every one gets its time since the cue.
    /// </summary>
    /// <returns>Le temps de réaction en secondes</returns>
    public float addReaction(bool reussite, float temps)
    {
        Explosion derniere = explosions[explosions.Count - 1];
        float reaction = temps - derniere.tempsSon;
        if (!derniere.repondue)
        {
            derniere.repondue = true;
            derniere.reaction = reaction;
            derniere.reussite = reussite;
        }
        return reaction;
    }

    /// <summary>
    /// Nombre d'explosions qui ont une réaction ou une réaction manquée
    /// </summary>
    public int getNombreReactions()
    {
        int nombre = 0;
        foreach (Explosion explosion in explosions)
            if (explosion.repondue)
                nombre++;
        return nombre;
    }

    /// <summary>
    /// Moyenne des temps de réaction, 0 sans réaction
    /// </summary>
    public float getMoyenne()
    {
        float somme = 0;
        int nombre = 0;
        foreach (Explosion explosion in explosions)
        {
            if (explosion.reaction.HasValue)
            {
                somme += explosion.reaction.Value;
                nombre++;
            }
        }
        return nombre == 0 ? 0 : somme / nombre;
    }

    /// <summary>
    /// La dernière explosion sans réaction compte comme manquée, donc un échec
    /// </summary>
    public void possibleEchec()
    {
        explosions[explosions.Count - 1].repondue = true;
    }

    /// <summary>
    /// La réaction à la dernière explosion devient un échec, manquée s'il n'y en avait pas
    /// </summary>
    public void echecDerniereReaction()
    {
        explosions[explosions.Count - 1].reussite = false;
        possibleEchec();
    }

    /// <summary>
    /// Écrire les résultats dans Application.persistentDataPath : une ligne par explosion, puis les totaux
    /// </summary>
    public void upload()
    {
        string chemin = Path.Combine(Application.persistentDataPath, "resultats_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".csv");
        using (StreamWriter fichier = new StreamWriter(chemin))
        {
            fichier.WriteLine("serie;sens;reaction_ms;reussite");
            foreach (Explosion explosion in explosions)
                fichier.WriteLine(explosion.etat + ";" + (explosion.droite ? "droite" : "gauche") + ";"
                    + (explosion.reaction.HasValue ? (explosion.reaction.Value * 1000).ToString("0.00") : "aucune") + ";" + (explosion.reussite ? 1 : 0));
            fichier.WriteLine("explosions;" + explosions.Count);
            fichier.WriteLine("reactions;" + getNombreReactions());
            fichier.WriteLine("reussites;" + sommeReussites);
            fichier.WriteLine("moyenne_ms;" + (getMoyenne() * 1000).ToString("0.00"));
        }
    }
}
