/*
 * Drives the asteroid test scene without the engine's loop. Construire loads the ASTEROIDES stage,
 * creates the objects and settings that the scene scripts read, then sends Awake and Start to the
 * active root objects. Each call to Pas hands one frame's keys and touches to Input, advances
 * Time, and sends FixedUpdate, the simulated triggers, Update and the explosion ends. It then
 * prints only the panel states and texts that changed. Start reaches each object once through
 * demarres, either at build time or on the first frame the object is found active, and Pas returns
 * true once a script has loaded another scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part for the test's scene: builds it in code as the editor would, then runs its
/// frames at 50 Hz and prints what the screen would show.
/// </summary>
public class Hote
{
    /// <summary>
    /// Seconds per frame; 0.02 gives the 50 frames a second that Program paces against the clock.
    /// </summary>
    public const float PAS = 0.02f;
    //Frames entre "exploser" et la fin de l'animation d'explosion
    private const int FRAMES_ANIMATION = 20;
    //Distance à laquelle un débris touche le joueur
    private const float RAYON_JOUEUR = 0.8f;

    /// <summary>
    /// Filled by Construire so Program and the frame methods can reach the scene's main scripts.
    /// </summary>
    public ControleJoueur joueur;
    public ControleAsteroides asteroides;
    public ReserveGameObjects reserve;
    public Statistiques stats;
    public GameObject fond;

    /// <summary>
    /// The scene made active by LoadScene in Construire; Pas compares the active scene against it
    /// to detect leaving the stage.
    /// </summary>
    private Scene scene;
    /// <summary>
    /// Objects already sent Start; HashSet.Add returns true only the first time, which gives each
    /// object a single Start.
    /// </summary>
    private HashSet<GameObject> demarres = new HashSet<GameObject>();
    /// <summary>
    /// Frames counted per explosion object while its Animator's "exploser" bool is true, until
    /// FRAMES_ANIMATION is reached.
    /// </summary>
    private Dictionary<GameObject, int> animations = new Dictionary<GameObject, int>();
    /// <summary>
    /// Last printed value per label, so Noter prints only changes.
    /// </summary>
    private Dictionary<string, string> affiche = new Dictionary<string, string>();
    /// <summary>
    /// Explosions already announced, compared against the total in Statistiques.
    /// </summary>
    private int explosionsAffichees;

    /// <summary>
    /// Loads the stage through ApplicationControler, builds its objects, then calls Awake and Start.
    /// </summary>
    public static Hote Construire()
    {
        // Loading first makes the new scene active, and every GameObject created below joins the
        // active scene.
        ApplicationControler.GetInstance().LoadScene(Data.StageId.ASTEROIDES);
        // timeScale is static and outlives scenes, so it is set back to 1 for the new stage.
        Time.timeScale = 1;
        Hote hote = new Hote();
        hote.scene = SceneManager.GetActiveScene();

        // Camera.main looks up this tag in the active scene.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        hote.stats = new GameObject("Statistiques").AddComponent<Statistiques>();
        // One clip per SoundFx name in enum order, because PlaySoundEffect indexes sons by the
        // enum's int value.
        new GameObject("Sons").AddComponent<AsteroidSoundControler>().sons =
            Array.ConvertAll(Enum.GetNames(typeof(AsteroidSoundControler.SoundFx)), nom => new AudioClip { name = nom });

        hote.fond = new GameObject("Fond");
        hote.fond.AddComponent<SpriteRenderer>().sharedMaterial = new Material();
        hote.fond.AddComponent<DeplacementFond>().vitesse = 0.05f;

        hote.reserve = new GameObject("Reserve").AddComponent<ReserveGameObjects>();
        // Components added after Prefab returns are still cloned, since Instantiate copies
        // whatever the prefab holds when it is called.
        hote.reserve.refPrefabAsteroide = Prefab("asteroide");
        hote.reserve.refPrefabAsteroide.AddComponent<DeplacementVecteur>();
        hote.reserve.refPrefabAsteroide.AddComponent<Collider2D>();
        hote.reserve.refPrefabDynamite = Prefab("dynamite");
        hote.reserve.refPrefabDynamite.AddComponent<DeplacementVecteur>();
        hote.reserve.refPrefabDynamite.AddComponent<Animator>();
        hote.reserve.refPrefabExplosion = Prefab("explosion");
        hote.reserve.refPrefabExplosion.AddComponent<Animator>();
        hote.reserve.refPrefabExplosion.AddComponent<ControleExplosion>();

        GameObject objetAsteroides = new GameObject("Asteroides");
        // y = -5 is the line below which Declencheurs reports a debris to this object.
        objetAsteroides.transform.position = new Vector3(0, -5);
        objetAsteroides.AddComponent<AudioSource>();
        objetAsteroides.AddComponent<Collider2D>();
        ControleAsteroides asteroides = hote.asteroides = objetAsteroides.AddComponent<ControleAsteroides>();
        asteroides.framesAvantExplosion = 20;
        asteroides.departGrosAsteroide = 6;
        asteroides.vitesseGrosAsteroide = 0.15f;
        asteroides.vitessePetitAsteroide = 0.22f;
        asteroides.framesDeclenchementDynamite = 12;
        asteroides.framesEntreAsteroide = 85;
        asteroides.framesAvantVisuel = 10;
        asteroides.refFXExplosion = new GameObject("FX Explosion");
        asteroides.refFXExplosion.AddComponent<ParticleSystem>();
        // Kept inactive, so Envoyer sends it nothing until a script activates it.
        asteroides.refFXExplosion.SetActive(false);
        asteroides.limiteGauche = new Vector2(-6, -6);
        asteroides.limiteDroite = new Vector2(6, -6);
        asteroides.minDebris = 3;
        asteroides.maxDebris = 6;
        asteroides.nombreExplosionsParSerie = 10;
        asteroides.spatialPourcent = 0.8f;

        GameObject objetJoueur = new GameObject("Joueur");
        // The player sits 1.5 above the asteroids' object, inside the band that Declencheurs
        // checks first.
        objetJoueur.transform.position = new Vector3(0, -3.5f);
        objetJoueur.AddComponent<SpriteRenderer>();
        objetJoueur.AddComponent<AudioSource>();
        objetJoueur.AddComponent<Collider2D>();
        ControleJoueur joueur = hote.joueur = objetJoueur.AddComponent<ControleJoueur>();
        joueur.vitesse = 0.3f;
        joueur.limiteGauche = -3;
        joueur.limiteDroite = 3;
        joueur.sonDeplacementGauche = new AudioClip { name = "DEPLAC_GAUCHE" };
        joueur.sonDeplacementDroite = new AudioClip { name = "DEPLAC_DROITE" };
        joueur.refAsteroides = objetAsteroides;
        joueur.pourcentage = 0.1f;
        joueur.reactionMoyenne = Zone("reactionMoyenne");
        joueur.zoneReussites = Zone("zoneReussites");
        joueur.zoneCountdown = Zone("zoneCountdown");
        joueur.zoneResteExplosions = Zone("zoneResteExplosions");
        joueur.tendance = new GameObject("tendance").AddComponent<Image>();
        joueur.refStationnaire = new Sprite { name = "stationnaire" };
        joueur.refHausse = new Sprite { name = "hausse" };
        joueur.refBaisse = new Sprite { name = "baisse" };
        joueur.panelFin = Panel("panelFin");
        // Made active, unlike the panels built by Panel, so Cliquer's first branch applies at the
        // start.
        joueur.panelDebut = new GameObject("panelDebut");
        joueur.panelPause = Panel("panelPause");
        joueur.panelCountdown = Panel("panelCountdown");
        joueur.panelSansVisuel = Panel("panelSansVisuel");
        joueur.panelResteExplosions = Panel("panelResteExplosions");
        asteroides.refControleJoueur = joueur;

        // Every Awake runs before any Start. An inactive root gets no Awake here, and gets Start
        // only from Envoyer once it is active.
        foreach (GameObject go in hote.scene.GetRootGameObjects())
            if (go.activeSelf)
                go.SendMessage("Awake");
        foreach (GameObject go in hote.scene.GetRootGameObjects())
            if (go.activeSelf && hote.demarres.Add(go))
                go.SendMessage("Start");
        // Prints the initial state, so that later output shows only changes.
        hote.Afficher();
        return hote;
    }

    /// <summary>
    /// The tag equals the name, which is how Declencheurs and FinsExplosions recognise the clones.
    /// </summary>
    private static GameObject Prefab(string tag)
    {
        GameObject prefab = new GameObject(tag) { tag = tag };
        prefab.AddComponent<SpriteRenderer>();
        prefab.SetActive(false);
        return prefab;
    }

    private static Text Zone(string nom)
    {
        return new GameObject(nom).AddComponent<Text>();
    }

    private static GameObject Panel(string nom)
    {
        GameObject panel = new GameObject(nom);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// One frame: the keys and touches of the frame, the physics step and its triggers (none while
    /// timeScale is 0), Update, then the explosion animations' end.
    /// </summary>
    /// <returns>True once another scene is loaded, after OnApplicationQuit is sent</returns>
    public bool Pas(KeyCode[] touches = null, params Touch[] contacts)
    {
        // A null key list becomes empty, so Input is built from an empty set.
        Input.SetFrame(touches ?? new KeyCode[0], contacts);
        // Real time advances by PAS but game time by PAS × timeScale, so a timeScale of 0 freezes
        // game time.
        Time.Step(PAS);
        if (Time.timeScale > 0)
        {
            Envoyer("FixedUpdate");
            Declencheurs();
        }
        Envoyer("Update");
        // While timeScale is 0, explosion animations do not progress.
        if (Time.timeScale > 0)
            FinsExplosions();
        Afficher();
        // Any LoadScene run by a script during this frame makes the active scene differ from the
        // one captured at build time.
        if (SceneManager.GetActiveScene() == scene)
            return false;
        // OnApplicationQuit reaches every root of the old scene, inactive ones included.
        foreach (GameObject go in scene.GetRootGameObjects())
            go.SendMessage("OnApplicationQuit");
        return true;
    }

    /// <summary>
    /// Clique le bouton du panel affiché
    /// </summary>
    public void Cliquer()
    {
        // Only the first active panel, in this order, is clicked; when none is active, nothing
        // happens.
        if (joueur.panelDebut.activeSelf)
            joueur.commencer();
        else if (joueur.panelPause.activeSelf)
            joueur.continuer();
        else if (joueur.panelSansVisuel.activeSelf)
            joueur.debuterCacher();
    }

    /// <summary>
    /// Sends the message to the active objects while the scene is loaded, after Start on those not yet
    /// started.
    /// </summary>
    private void Envoyer(string message)
    {
        foreach (GameObject go in scene.GetRootGameObjects())
        {
            // The scene check stops delivery to the remaining objects once a script loads another
            // scene during the frame.
            if (!go.activeSelf || SceneManager.GetActiveScene() != scene)
                continue;
            // An object activated since the last frame gets Start just before its first message.
            if (demarres.Add(go))
                go.SendMessage("Start");
            go.SendMessage(message);
        }
    }

    /// <summary>
    /// A debris touching the player triggers the player; one below the asteroids' object triggers it.
    /// </summary>
    private void Declencheurs()
    {
        foreach (GameObject debris in scene.GetRootGameObjects())
        {
            // Only active objects tagged asteroide count as debris; prefab clones carry that tag.
            if (!debris.activeSelf || debris.tag != "asteroide")
                continue;
            // For example, a debris at (0.5, -3) lies 0.707 from the player at (0, -3.5), below
            // 0.8, so it hits; a hit is not also reported to the asteroids in the same frame.
            if ((debris.transform.position - joueur.transform.position).magnitude < RAYON_JOUEUR)
                joueur.gameObject.SendMessage("OnTriggerEnter2D", debris.GetComponent<Collider2D>());
            else if (debris.transform.position.y < asteroides.transform.position.y)
                asteroides.gameObject.SendMessage("OnTriggerEnter2D", debris.GetComponent<Collider2D>());
        }
    }

    /// <summary>
    /// Acts as the end of the explosion animation: after FRAMES_ANIMATION counted frames, it sends
    /// explosionTerminee.
    /// </summary>
    private void FinsExplosions()
    {
        foreach (GameObject go in scene.GetRootGameObjects())
        {
            if (!go.activeSelf || go.tag != "explosion" || !go.GetComponent<Animator>().GetBool("exploser"))
                continue;
            int frames;
            // For an object not yet counted, TryGetValue leaves frames at 0.
            animations.TryGetValue(go, out frames);
            animations[go] = frames + 1;
            // With 20, the message goes out on the 20th counted frame, 0.4 s of game time. The
            // entry is then removed, so the next count starts at 0.
            if (frames + 1 < FRAMES_ANIMATION)
                continue;
            animations.Remove(go);
            go.SendMessage("explosionTerminee");
        }
    }

    private void Afficher()
    {
        foreach (GameObject panel in new[] { joueur.panelDebut, joueur.panelCountdown, joueur.panelPause, joueur.panelSansVisuel, joueur.panelResteExplosions, joueur.panelFin })
            Noter(panel.name, panel.activeSelf ? "affiché" : "caché");
        foreach (Text zone in new[] { joueur.zoneCountdown, joueur.zoneResteExplosions, joueur.zoneReussites, joueur.reactionMoyenne })
            Noter(zone.gameObject.name, zone.text);
        // A null sprite is skipped by Noter, so nothing prints until a sprite is set.
        Noter("tendance", joueur.tendance.sprite == null ? null : joueur.tendance.sprite.name);
        Noter("joueur", joueur.GetComponent<SpriteRenderer>().enabled ? "visible" : "caché");
        // Announces once per rise in the total; if several explosions happen in one frame, only
        // the latest total and side are printed.
        if (stats.getTotalExplosions() > explosionsAffichees)
        {
            explosionsAffichees = stats.getTotalExplosions();
            Console.WriteLine("explosion " + explosionsAffichees + (asteroides.explosionDroite ? " à droite" : " à gauche"));
        }
    }

    private void Noter(string quoi, string valeur)
    {
        string avant;
        // A null is never printed or stored, and a value equal to the last one prints nothing.
        if (valeur == null || (affiche.TryGetValue(quoi, out avant) && avant == valeur))
            return;
        affiche[quoi] = valeur;
        Console.WriteLine(quoi + " : " + valeur);
    }
}
