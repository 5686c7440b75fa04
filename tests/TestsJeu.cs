/*
 * Runs the game end to end through a host object: each test builds the scene with Hote.Construire,
 * steps it frame by frame with Pas (optionally with keys or a touch), and reads state from the
 * player, asteroid, statistics and reserve components it exposes. Avancer only steps, Demarrer
 * also gets past the countdown, and Jouer plays by itself, pressing the arrow away from each
 * unanswered explosion. Results and logs are read back as files under
 * Application.persistentDataPath. Engine state is static, so tests run one after another and each
 * builds its own host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job, through the scene that the example builds and its frame step.
/// </summary>
public class TestsJeu
{
    //Plus que les frames d'un test entier
    private const int FRAMES_MAX = 10000;

    /// <summary>
    /// A static constructor runs before the class is first used, so the variable is set before any
    /// test builds a host.
    /// </summary>
    static TestsJeu()
    {
        // The tests' logs and results go to a folder of their own, not to the player's.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("asteroides").FullName);
    }

    /// <summary>
    /// Steps frames until the condition holds, or fails after more frames than a whole test takes.
    /// </summary>
    private static void Avancer(Hote hote, Func<bool> fin)
    {
        // The condition is checked before every step, so one already true returns without
        // stepping.
        for (int frame = 0; !fin(); frame++)
        {
            // Fails the test instead of hanging when the game never reaches the condition.
            Assert.True(frame < FRAMES_MAX);
            hote.Pas();
        }
    }

    private static Hote Demarrer()
    {
        // The click starts the countdown; stepping until demarre leaves the host at the first
        // frame of play.
        Hote hote = Hote.Construire();
        hote.Cliquer();
        Avancer(hote, () => hote.stats.demarre);
        return hote;
    }

    /// <summary>
    /// Steps frames, answering each explosion away from it and starting the series without visuals,
    /// until the condition holds or another scene is loaded.
    /// </summary>
    private static void Jouer(Hote hote, Func<bool> fin)
    {
        for (int frame = 0; !fin(); frame++)
        {
            Assert.True(frame < FRAMES_MAX);
            // The no-visual explanation panel waits for a click, and play stays stopped until it
            // gets one.
            if (hote.joueur.panelSansVisuel.activeSelf)
                hote.Cliquer();
            KeyCode[] touches = null;
            // Answers once per explosion: only while the player is not moving and fewer reactions
            // than explosions are counted. The key is opposite to the debris side, so a right
            // explosion gives LeftArrow.
            if (hote.asteroides.aExplose && !hote.joueur.enDeplacement && hote.stats.getNombreReactions() < hote.stats.getTotalExplosions())
                touches = new[] { hote.asteroides.explosionDroite ? KeyCode.LeftArrow : KeyCode.RightArrow };
            // Pas returns true when another scene has been loaded, which ends the run even if the
            // condition never holds.
            if (hote.Pas(touches))
                return;
        }
    }

    private static void AttendreExplosion(Hote hote)
    {
        // The count is taken first, so the wait ends at the next explosion and not at one already
        // counted.
        int total = hote.stats.getTotalExplosions();
        Avancer(hote, () => hote.stats.getTotalExplosions() > total);
    }

    private static List<GameObject> Actifs(string tag)
    {
        // Objects given back to the reserve are inactive, so only objects in use are returned.
        return SceneManager.GetActiveScene().GetRootGameObjects().Where(go => go.activeSelf && go.tag == tag).ToList();
    }

    /// <summary>
    /// The lines of the latest results file, which must be written since that time.
    /// </summary>
    private static string[] Resultats(DateTime depuis)
    {
        // Picks the most recently written results file; Last throws if there is none, which fails
        // the test.
        FileInfo fichier = new DirectoryInfo(Application.persistentDataPath).GetFiles("resultats_*.csv").OrderBy(f => f.LastWriteTimeUtc).Last();
        // Callers pass a time one second before their start, so a file left by an earlier test
        // fails this check.
        Assert.True(fichier.LastWriteTimeUtc >= depuis);
        return File.ReadAllLines(fichier.FullName);
    }

    private static void Invisibles()
    {
        // Every active asteroid, dynamite and explosion must have its sprite renderer turned off.
        Assert.All(Actifs("asteroide").Concat(Actifs("dynamite")).Concat(Actifs("explosion")), go => Assert.False(go.GetComponent<SpriteRenderer>().enabled));
    }

    [Fact]
    public void CompteAReboursPuisDemarrage()
    {
        Hote hote = Hote.Construire();
        // A hundred frames without a click must not start the game.
        for (int i = 0; i < 100; i++)
            hote.Pas();
        Assert.False(hote.stats.demarre);
        hote.Cliquer();
        List<string> textes = new List<string> { hote.joueur.zoneCountdown.text };
        Avancer(hote, () =>
        {
            // Only changes are recorded, so each text appears once however many frames it stays on
            // screen.
            if (textes.Last() != hote.joueur.zoneCountdown.text)
                textes.Add(hote.joueur.zoneCountdown.text);
            return hote.stats.demarre;
        });
        Assert.Equal(new[] { "3", "2", "1", "GO !" }, textes);
        Assert.False(hote.joueur.panelCountdown.activeSelf);
    }

    [Fact]
    public void LogOuvertSousUnNouveauNomPuisFerme()
    {
        // The name is taken before the host is built; once built, the next name differs, so the
        // host has opened its log under this one.
        string nom = LogControler.GetInstance().GetNewLogName(Data.StageId.ASTEROIDES);
        Hote hote = Hote.Construire();
        Assert.NotEqual(nom, LogControler.GetInstance().GetNewLogName(Data.StageId.ASTEROIDES));
        // Sending OnApplicationQuit by hand writes the log's closing line.
        hote.joueur.gameObject.SendMessage("OnApplicationQuit");
        string[] lignes = File.ReadAllLines(Path.Combine(Application.persistentDataPath, nom));
        Assert.EndsWith("Début de la partie ASTEROIDES", lignes[0]);
        Assert.EndsWith("Fin du log", lignes[1]);
    }

    [Fact]
    public void AsteroideExploseEtProjetteSesDebrisDuCoteChoisi()
    {
        Hote hote = Demarrer();
        int frames = 0;
        Avancer(hote, () =>
        {
            // The post-increment compares the count before this call: on that frame the single
            // active dynamite must have its "trig" parameter set.
            if (frames++ == hote.asteroides.framesAvantExplosion - hote.asteroides.framesDeclenchementDynamite)
                Assert.True(Actifs("dynamite").Single().GetComponent<Animator>().GetBool("trig"));
            return hote.stats.getTotalExplosions() > 0;
        });
        // frames counts condition checks, one more than the steps taken, so the explosion comes
        // after exactly framesAvantExplosion steps.
        Assert.Equal(hote.asteroides.framesAvantExplosion + 1, frames);
        List<GameObject> debris = Actifs("asteroide");
        Assert.InRange(debris.Count, hote.asteroides.minDebris, hote.asteroides.maxDebris);
        // Every debris moves toward the chosen side: its x speed is positive exactly when
        // explosionDroite is set.
        Assert.All(debris, go => Assert.Equal(hote.asteroides.explosionDroite, go.GetComponent<DeplacementVecteur>().vecteur.x > 0));
        Assert.True(Actifs("explosion").Single().GetComponent<Animator>().GetBool("exploser"));
        Assert.Empty(Actifs("dynamite"));
        for (int i = 0; i < 20; i++)
            hote.Pas();
        Assert.Empty(Actifs("explosion"));
    }

    [Fact]
    public void SeriesEtSignaux()
    {
        // One second earlier than the start, for the file time check in Resultats.
        DateTime debut = DateTime.UtcNow.AddSeconds(-1);
        Hote hote = Demarrer();
        TextWriter console = Console.Out;
        StringWriter sortie = new StringWriter();
        // Output is captured because AudioSource.PlayOneShot prints each clip name with its pan.
        Console.SetOut(sortie);
        List<string> sons = new List<string>();
        List<bool> restes = new List<bool>();
        Jouer(hote, () =>
        {
            // At each new explosion, the output since the previous one becomes that explosion's
            // sounds, and the state of the remaining-explosions panel is noted.
            if (hote.stats.getTotalExplosions() > sons.Count)
            {
                sons.Add(sortie.ToString());
                sortie.GetStringBuilder().Clear();
                restes.Add(hote.joueur.panelResteExplosions.activeSelf);
            }
            return false;
        });
        Console.SetOut(console);

        // Skips the header and keeps the 50 explosion rows: field 0 holds the state flags, field 1
        // the side.
        string[][] lignes = Resultats(debut).Skip(1).Take(50).Select(ligne => ligne.Split(';')).ToArray();
        int[] etats = lignes.Select(champs => int.Parse(champs[0])).ToArray();
        string[] sens = lignes.Select(champs => champs[1]).ToArray();
        // The first series of ten is training: five explosions on the right, then five on the
        // left.
        Assert.All(etats.Take(10), etat => Assert.Equal(Etats.ENTRAINEMENT, etat));
        Assert.Equal(Enumerable.Repeat("droite", 5).Concat(Enumerable.Repeat("gauche", 5)), sens.Take(10));
        // Each later series of ten keeps one state; the three after training differ, and the fifth
        // has no visuals and at least one sound cue.
        for (int serie = 1; serie < 5; serie++)
            Assert.Single(etats.Skip(serie * 10).Take(10).Distinct());
        Assert.Equal(3, new[] { etats[10], etats[20], etats[30] }.Distinct().Count());
        Assert.Equal(Etats.SANS_VISUEL, etats[40] & (Etats.SANS_VISUEL | Etats.ENTRAINEMENT));
        Assert.NotEqual(0, etats[40] & (Etats.SONORE_SENS | Etats.SONORE_SPATIALE));
        for (int i = 0; i < 50; i++)
        {
            bool droite = sens[i] == "droite";
            // Without SONORE_SENS the plain clip is expected, without SONORE_SPATIALE a centred
            // pan. For example, both flags on a left row expect "♪ EXPLO_GAUCHE pan -0.80".
            string son = (etats[i] & Etats.SONORE_SENS) == 0 ? "EXPLO" : droite ? "EXPLO_DROITE" : "EXPLO_GAUCHE";
            float pan = (etats[i] & Etats.SONORE_SPATIALE) == 0 ? 0 : droite ? 0.8f : -0.8f;
            Assert.Contains("♪ " + son + " pan " + pan.ToString("0.00"), sons[i]);
            // The remaining-explosions panel shows only in the training series and in the last
            // one.
            Assert.Equal(i < 10 || i >= 40, restes[i]);
        }
    }

    [Fact]
    public void ReactionAuClavierPuisAuToucher()
    {
        Hote hote = Demarrer();
        AttendreExplosion(hote);
        for (int i = 0; i < 4; i++)
            hote.Pas();
        hote.Pas(new[] { KeyCode.LeftArrow });
        // A left arrow on the fifth step after the explosion counts as one success out of one,
        // with an average of 100.
        Assert.Equal("01/01", hote.joueur.zoneReussites.text);
        Assert.Equal(100, double.Parse(hote.joueur.reactionMoyenne.text), 0);
        Assert.Equal("stationnaire", hote.joueur.tendance.sprite.name);
        float plusAGauche = 0;
        // The lowest x seen while moving must equal limiteGauche, and the player must come back to
        // 0.
        Avancer(hote, () =>
        {
            plusAGauche = Math.Min(plusAGauche, hote.joueur.transform.position.x);
            return !hote.joueur.enDeplacement;
        });
        Assert.Equal(hote.joueur.limiteGauche, plusAGauche);
        Assert.Equal(0, hote.joueur.transform.position.x);

        // A debris may have hit the player since; the touch adds one success all the same.
        AttendreExplosion(hote);
        int reussites = hote.stats.sommeReussites;
        for (int i = 0; i < 2; i++)
            hote.Pas();
        // A touch two steps after the explosion lowers the average to 60, so this reaction is 20:
        // (100 + 20) / 2 = 60, and the trend shows a drop.
        hote.Pas(null, new Touch { position = new Vector2(100, 360) });
        Assert.Equal(reussites + 1, hote.stats.sommeReussites);
        Assert.Equal(60, double.Parse(hote.joueur.reactionMoyenne.text), 0);
        Assert.Equal("baisse", hote.joueur.tendance.sprite.name);

        // The finger kept on the screen until the player is back starts no other move.
        for (int i = 0; i < 30; i++)
            hote.Pas(null, new Touch { position = new Vector2(100, 360), phase = TouchPhase.Stationary });
        Assert.False(hote.joueur.enDeplacement);
        // The average stays at 60 because no new reaction was counted.
        Assert.Equal(60, double.Parse(hote.joueur.reactionMoyenne.text), 0);
    }

    [Fact]
    public void DebrisSurLeJoueurPuisReactionManquee()
    {
        Hote hote = Demarrer();
        AttendreExplosion(hote);
        hote.Pas(new[] { KeyCode.LeftArrow });
        Assert.Equal("01/01", hote.joueur.zoneReussites.text);
        GameObject debris = Actifs("asteroide").First();
        // Putting a debris on the player makes the next step deactivate it and turn the success
        // into a failure, so 01/01 becomes 00/01.
        debris.transform.position = hote.joueur.transform.position;
        hote.Pas();
        Assert.False(debris.activeSelf);
        Assert.Equal("00/01", hote.joueur.zoneReussites.text);

        AttendreExplosion(hote);
        // Once the explosion state clears, two reactions are already counted, so a late key press
        // starts no move and adds no success.
        Avancer(hote, () => !hote.asteroides.aExplose);
        Assert.Equal(2, hote.stats.getNombreReactions());
        hote.Pas(new[] { KeyCode.LeftArrow });
        Assert.False(hote.joueur.enDeplacement);
        Assert.Equal("00/02", hote.joueur.zoneReussites.text);
    }

    [Fact]
    public void PauseArreteLeJeuEtRetourChargeLeMenu()
    {
        Hote hote = Demarrer();
        // One step brings the first asteroid into play.
        hote.Pas();
        GameObject asteroide = Actifs("asteroide").Single();
        // Escape opens the pause panel; for the next 50 steps the asteroid stays at the same
        // height and nothing explodes.
        hote.Pas(new[] { KeyCode.Escape });
        Assert.True(hote.joueur.panelPause.activeSelf);
        float y = asteroide.transform.position.y;
        for (int i = 0; i < 50; i++)
            hote.Pas();
        Assert.Equal(y, asteroide.transform.position.y);
        Assert.Equal(0, hote.stats.getTotalExplosions());
        // The click closes the pause panel, and the next step moves the asteroid down again.
        hote.Cliquer();
        hote.Pas();
        Assert.False(hote.joueur.panelPause.activeSelf);
        Assert.True(asteroide.transform.position.y < y);

        hote.Pas(new[] { KeyCode.P });
        hote.joueur.retour();
        // After retour the next step loads the menu scene and time runs at normal speed again.
        Assert.True(hote.Pas());
        Assert.Equal("MENU", SceneManager.GetActiveScene().name);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void SerieSansVisuelApresSonExplication()
    {
        Hote hote = Demarrer();
        // The explanation panel shows after 40 explosions, with time stopped.
        Jouer(hote, () => hote.joueur.panelSansVisuel.activeSelf);
        Assert.Equal(40, hote.stats.getTotalExplosions());
        Assert.Equal(0, Time.timeScale);
        TextWriter console = Console.Out;
        StringWriter sortie = new StringWriter();
        Console.SetOut(sortie);
        // Either side cue tells right from left: the right clip name or a pan of 0.80.
        hote.asteroides.jouerExplosionDroite();
        hote.asteroides.jouerExplosionGauche();
        Console.SetOut(console);
        Assert.True(sortie.ToString().Contains("EXPLO_DROITE") || sortie.ToString().Contains("pan " + 0.8f.ToString("0.00")));

        // The click hides the player's sprite and starts a new countdown.
        hote.Cliquer();
        Assert.False(hote.joueur.GetComponent<SpriteRenderer>().enabled);
        Assert.True(hote.joueur.panelCountdown.activeSelf);
        // Invisibility is checked once a dynamite appears and again at the 41st explosion.
        Jouer(hote, () => Actifs("dynamite").Count > 0);
        Invisibles();
        Jouer(hote, () => hote.stats.getTotalExplosions() == 41);
        Invisibles();
    }

    [Fact]
    public void FinDuTest()
    {
        string log = LogControler.GetInstance().GetNewLogName(Data.StageId.ASTEROIDES);
        DateTime debut = DateTime.UtcNow.AddSeconds(-1);
        Hote hote = Demarrer();
        // Plays until another scene is loaded.
        Jouer(hote, () => false);
        Assert.True(hote.joueur.panelFin.activeSelf);
        Assert.Equal("MENU", SceneManager.GetActiveScene().name);
        Assert.True(ApplicationControler.GetInstance().IsStageFinished(Data.StageId.ASTEROIDES));
        // Time since the last explosion is between the last gap and that gap plus 0.03 s.
        Assert.InRange(Time.realtimeSinceStartup - hote.stats.getTempsDerniereExplosion(), hote.stats.getTempsEntreDeuxDerniersExplosions(), hote.stats.getTempsEntreDeuxDerniersExplosions() + 0.03f);
        string[] resultats = Resultats(debut);
        // A header, 50 rows and 4 summary lines; the fourth summary line holds the success total.
        Assert.Equal(1 + 50 + 4, resultats.Length);
        Assert.Equal("reussites;" + hote.stats.sommeReussites, resultats[53]);
        // Each row ending in ";1" is a success, and their count equals the total.
        Assert.Equal(hote.stats.sommeReussites, resultats.Skip(1).Take(50).Count(ligne => ligne.EndsWith(";1")));
        Assert.EndsWith("Fin du log", File.ReadAllLines(Path.Combine(Application.persistentDataPath, log)).Last());
    }

    [Fact]
    public void FondDefile()
    {
        Hote hote = Hote.Construire();
        Material matiere = hote.fond.GetComponent<SpriteRenderer>().sharedMaterial;
        hote.Pas();
        // The offset after the first step is the starting point.
        float avant = matiere.GetTextureOffset("_MainTex").x;
        for (int i = 0; i < 10; i++)
            hote.Pas();
        // Ten steps move the offset by 10 × PAS × vitesse, wrapped into [0, 1) by Mathf.Repeat,
        // checked to three places.
        Assert.Equal(Mathf.Repeat(avant + 10 * Hote.PAS * hote.fond.GetComponent<DeplacementFond>().vitesse, 1), matiere.GetTextureOffset("_MainTex").x, 3);
    }

    [Fact]
    public void ReserveGrandieParIncrementEtRendue()
    {
        Hote hote = Hote.Construire();
        ReserveGameObjects reserve = hote.reserve;
        int dynamites = SceneManager.GetActiveScene().GetRootGameObjects().Count(go => go.tag == "dynamite");
        // Building the scene makes incrementDynamite + 1 dynamites.
        Assert.Equal(reserve.incrementDynamite + 1, dynamites);
        for (int i = 0; i < reserve.incrementDynamite; i++)
            reserve.obtenir("dynamite", Vector3.zero);
        GameObject dynamite = reserve.obtenir("dynamite", new Vector3(1, 2), Quaternion.Euler(0, 0, 90), 0.5f);
        // Once incrementDynamite + 1 are taken, the scene holds incrementDynamite more dynamites.
        Assert.Equal(dynamites + reserve.incrementDynamite, SceneManager.GetActiveScene().GetRootGameObjects().Count(go => go.tag == "dynamite"));
        Assert.Equal(reserve.incrementDynamite + 1, reserve.nombreUtilises("dynamite"));
        Assert.Equal(new Vector3(1, 2), dynamite.transform.position);
        Assert.Equal(0.5f, dynamite.transform.localScale.x);
        // A 90° turn about z gives a quaternion z of sin(45°) = √0.5 ≈ 0.7071.
        Assert.Equal(Math.Sqrt(0.5), dynamite.transform.localRotation.z, 4);
        Assert.Equal(2f, reserve.obtenir("asteroide", Vector3.one, 2f).transform.localScale.y);

        // rendre deactivates the object, resets its scale to one and lowers the in-use count by
        // one; liberer frees a whole tag and Reinitialiser frees all the rest.
        reserve.rendre(dynamite);
        Assert.False(dynamite.activeSelf);
        Assert.Equal(Vector3.one, dynamite.transform.localScale);
        Assert.Equal(reserve.incrementDynamite, reserve.nombreUtilises("dynamite"));
        reserve.liberer("dynamite");
        Assert.Equal(0, reserve.nombreUtilises("dynamite"));
        Assert.Equal(1, reserve.nombreUtilises("asteroide"));
        reserve.Reinitialiser();
        Assert.Equal(0, reserve.nombreUtilises("asteroide"));
    }
}
