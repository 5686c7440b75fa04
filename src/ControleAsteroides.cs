/*
 * Runs an asteroid reaction experiment in five series, each with its own mix of visual and sound
 * cues. Start draws the series states. Each FixedUpdate then picks the current state from the
 * shared explosion total and spawns a pooled asteroid with its dynamite at fixed intervals. It
 * counts each asteroid down and, at zero, plays a left or right explosion sound, spreads debris
 * toward that side and records the explosion in the statistics. The player script reads
 * explosionDroite and aExplose to score a reaction. This script drives that player's pause,
 * remaining-count panel and hidden mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class ControleAsteroides : MonoBehaviour
{
    /// <summary>
    /// Live big asteroids in spawn order; framesRestantes and dynamites use the same objects as
    /// keys, and all three are filled at spawn and emptied together at explosion.
    /// </summary>
    private List<GameObject> asteroides;
    /// <summary>
    /// Frames left before each live asteroid explodes, lowered by one per active FixedUpdate.
    /// </summary>
    private Dictionary<GameObject, int> framesRestantes;
    /// <summary>
    /// Dynamite travelling one unit above each live asteroid, returned to the pool with it.
    /// </summary>
    private Dictionary<GameObject, GameObject> dynamites;

    /// <summary>
    /// Asteroid that reached zero in the current step; if several reach zero in one step, the last
    /// in list order is the one taken.
    /// </summary>
    private GameObject aDetruire;
    private GameObject fxExplosion;

    /// <summary>
    /// Spawn point: this object's x and z, with y replaced by departGrosAsteroide in Start.
    /// </summary>
    private Vector3 position;

    /// <summary>
    /// Starts at framesEntreAsteroide, so the first active FixedUpdate spawns an asteroid at once.
    /// </summary>
    private int frameCreationDernierAsteroide;

    [Tooltip("Frames avant explosion")]
    public int framesAvantExplosion;

    [Tooltip("Position de départ du gros astéroïde")]
    public float departGrosAsteroide;

    [Tooltip("Vitesse gros asteroide")]
    public float vitesseGrosAsteroide;

    [Tooltip("Vitesse petit asteroide")]
    public float vitessePetitAsteroide;

    [Tooltip("Frames declenchement dynamite avant explosion")]
    public int framesDeclenchementDynamite;

    [Tooltip("Frames entre deux gros asteroides")]
    public int framesEntreAsteroide;

    [Tooltip("Référence vers le FX Explosion")]
    public GameObject refFXExplosion;

    [Tooltip("Limite gauche")]
    public Vector2 limiteGauche;

    [Tooltip("Limite droite")]
    public Vector2 limiteDroite;

    /// <summary>
    /// Side of the latest explosion sound, chosen in generateExplosion and read by the player
    /// script to judge a reaction.
    /// </summary>
    public bool explosionDroite { get; private set;}

    [Tooltip("Debris minimum")]
    public int minDebris;

    [Tooltip("Debris maximum")]
    public int maxDebris;

    [Tooltip("Référence vers le script de contrôle du Joueur")]
    public ControleJoueur refControleJoueur;

    private ReserveGameObjects reserve;

    private Statistiques stats;

    /// <summary>
    /// NB_SERIES times nombreExplosionsParSerie, e.g. 5 × 10 = 50; reaching it stops FixedUpdate
    /// here and lets the player script end the run.
    /// </summary>
    public int nombreExplosionsFinSimulation { get; private set; }

    /// <summary>
    /// Flag set of the series that matches the current explosion total, refreshed at each active
    /// FixedUpdate.
    /// </summary>
    private int etatCourant;

    [Tooltip("Frames avant visuel")]
    public int framesAvantVisuel;

    [Tooltip("Nombre explosions par série")]
    public int nombreExplosionsParSerie;

    /// <summary>
    /// One flag set per series: index 0 is training, 1 to 3 are distinct random sets, and 4 is a
    /// hidden-visual set.
    /// </summary>
    private int[] etats;
    private const int NB_SERIES = 5;

    [Tooltip("Pourcentage de saptialisation")]
    public float spatialPourcent;

    /// <summary>
    /// Stockage des intervalles
    /// </summary>
    private Intervalle[] intervalles;

    /// <summary>
    /// Latest pooled explosion sprite, or null on steps without an explosion.
    /// </summary>
    private GameObject explosion;

    private void Awake()
    {
        asteroides = new List<GameObject>();
        framesRestantes = new Dictionary<GameObject, int>();
        dynamites = new Dictionary<GameObject, GameObject>();
        intervalles = new Intervalle[NB_SERIES];
        etats = new int[NB_SERIES];
        // Seeds Unity's random generator from a fresh GUID, so each run draws a different series
        // order.
        Random.InitState(System.Guid.NewGuid().GetHashCode());
    }

    /// <summary>
    /// Cleared after the single pause that precedes the first hidden series, so that pause happens
    /// once.
    /// </summary>
    private bool explicationsCacher;
    /// <summary>
    /// Set for the first active FixedUpdate after that pause, which then resets the pending
    /// asteroids.
    /// </summary>
    private bool premiereExplosionCachee;
    
    private void Start()
    {
        explicationsCacher = true;
        premiereExplosionCachee = false;
        aExplose = false;
        reserve = ReserveGameObjects.getInstance();
        position = transform.position;
        frameCreationDernierAsteroide = framesEntreAsteroide;
        position.y = departGrosAsteroide;
        fxExplosion = Instantiate(refFXExplosion, Vector3.zero, Quaternion.identity);
        fxExplosion.SetActive(false);
        stats = Statistiques.getInstance();
        nombreExplosionsFinSimulation = NB_SERIES * nombreExplosionsParSerie;
        InitialisationAleatoire();
    }
    

    /// <summary>
    /// Each of the three cue flags is drawn independently with even odds, giving one of eight
    /// combinations, including none.
    /// </summary>
    int etatAleatoire()
    {
        int res = 0;

        if (Random.Range(0,2) == 0)
            res |= Etats.INDIQUE_SENS;

        //Avertissement sonore
        if (Random.Range(0,2) == 0)
            res |= Etats.SONORE_SENS;

        //Son spatialise
        if (Random.Range(0,2) == 0)
            res |= Etats.SONORE_SPATIALE;

        return res;
    }

    /// <summary>
    /// Compares only against etats[1] to etats[maxPrecedents-1], the random states already drawn;
    /// with maxPrecedents 1 the loop is empty and the result is false.
    /// </summary>
    bool etatIdentiqueAuxPrecedents(int etat, int maxPrecedents)
    {
        for (int i = 1; i<maxPrecedents; i++)
        {
            if (etat == etats[i])
                return true;
        }
        return false;
    }

    void InitialisationAleatoire()
    {
        etats[0] = Etats.ENTRAINEMENT;
        
        // Series 1 to 3 are redrawn until each differs from the earlier ones, so the three random
        // states are distinct.
        for (int i = 1; i<=3; i++)
        {
            etats[i] = etatAleatoire();
            while (etatIdentiqueAuxPrecedents(etats[i], i))
                etats[i] = etatAleatoire();
        }
        //4eme termes : on force presence du sonore
        etats[4] = Etats.SANS_VISUEL;
        if (Random.Range(0,2) == 0)
            etats[4] |= Etats.SONORE_SENS;
        if (Random.Range(0,2) == 0)
            etats[4] |= Etats.SONORE_SPATIALE;
        // When neither random draw added a sound cue, both are set, so the hidden series carries
        // at least one sound flag.
        if (etats[4] == Etats.SANS_VISUEL)
        {
            //Si pas de sonore, alors sonore indique sens
            etats[4] |= Etats.SONORE_SENS;
            //Si pas de sonore, alors sonore indique spatiale
            etats[4] |= Etats.SONORE_SPATIALE;
        }

        // Series i covers explosion totals from i×n inclusive to (i+1)×n exclusive; with n = 10,
        // series 2 covers totals 20 to 29.
        for (int i = 0; i<NB_SERIES; i++)
        {
            intervalles[i] = new Intervalle();
            intervalles[i].debut = i * nombreExplosionsParSerie;
            intervalles[i].fin = (i+1) * nombreExplosionsParSerie;
        }
    }

    private void computeEtatCourant()
    {
        for (int i = 0; i<NB_SERIES; i++)
        {
            // A total outside every interval leaves etatCourant unchanged.
            if ((intervalles[i].debut <= stats.getTotalExplosions()) && (stats.getTotalExplosions() < intervalles[i].fin))
            {
                etatCourant = etats[i];
                break;
            }
        }
    }

    /// <summary>
    /// Jouer explosion sur la droite manuellement
    /// </summary>
    public void jouerExplosionDroite()
    {
        //Son spatialise
        if ((etatCourant & Etats.SONORE_SPATIALE) > 0)
            AsteroidSoundControler.GetInstance().SetPan((int) (spatialPourcent*100), this.gameObject);
        else
            AsteroidSoundControler.GetInstance().SetPan(0, this.gameObject);

        //Avertissement sonore
        if ((etatCourant & Etats.SONORE_SENS) > 0)
            AsteroidSoundControler.GetInstance().PlaySoundEffect(AsteroidSoundControler.SoundFx.EXPLO_DROITE, gameObject);
        else
            AsteroidSoundControler.GetInstance().PlaySoundEffect(AsteroidSoundControler.SoundFx.EXPLO, gameObject);
    }

    /// <summary>
    /// Jouer explosion sur la gauche manuellement
    /// </summary>
    public void jouerExplosionGauche()
    {
        //Son spatialise
        if ((etatCourant & Etats.SONORE_SPATIALE) > 0)
            AsteroidSoundControler.GetInstance().SetPan(- (int) (spatialPourcent*100), this.gameObject);
        else
            AsteroidSoundControler.GetInstance().SetPan(0, this.gameObject);

        //Avertissement sonore
        if ((etatCourant & Etats.SONORE_SENS) > 0)
            AsteroidSoundControler.GetInstance().PlaySoundEffect(AsteroidSoundControler.SoundFx.EXPLO_GAUCHE, gameObject);
        else
            AsteroidSoundControler.GetInstance().PlaySoundEffect(AsteroidSoundControler.SoundFx.EXPLO, gameObject);
    }


    /// <summary>
    /// Jouer un bruit explosion visuel dans asteroide left right
    /// </summary>
    private void generateExplosion(bool hasard=true, bool droite=true)
    {
        //Explosion gauche ou droite (hasard eventuel)
        explosionDroite= hasard ? (Random.Range(0,2) == 0) : droite;

        //Son spatialise
        if ((etatCourant & Etats.SONORE_SPATIALE) > 0)
            AsteroidSoundControler.GetInstance().SetPan((int) (explosionDroite ? spatialPourcent*100 : -spatialPourcent*100), this.gameObject);
        else
            AsteroidSoundControler.GetInstance().SetPan(0, this.gameObject);

        //Avertissement sonore
        if ((etatCourant & Etats.SONORE_SENS) > 0)
            AsteroidSoundControler.GetInstance().PlaySoundEffect(explosionDroite ? AsteroidSoundControler.SoundFx.EXPLO_DROITE : AsteroidSoundControler.SoundFx.EXPLO_GAUCHE, gameObject);
        else
            AsteroidSoundControler.GetInstance().PlaySoundEffect(AsteroidSoundControler.SoundFx.EXPLO, gameObject);

        // Only this path records the sound in the statistics; the public jouerExplosion methods
        // set the pan and play a sound without logging. The pan is spatialPourcent×100 cast to
        // int, e.g. 0.75 gives +75 on the right and −75 on the left.
        stats.addSound(Time.realtimeSinceStartup, etatCourant, explosionDroite);
    }
    

    /// <summary>
    /// Set by an explosion and cleared when something enters this object's trigger; the player
    /// script accepts a reaction only while it is true.
    /// </summary>
    public bool aExplose { get; private set; }

    /// <summary>
    /// Si collision avec un asteroide, alors destruction
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision) 
    {
        // A trigger entry clears aExplose, records a possible failure and returns the entering
        // object to the pool.
        aExplose=false;
        stats.possibleEchec();
        reserve.rendre(collision.gameObject);
    }

    private void FixedUpdate() 
    {
        // Nothing runs before stats.demarre is set by the player's countdown, or once the final
        // explosion is counted.
        if (!stats.demarre || (stats.getTotalExplosions() >= nombreExplosionsFinSimulation))
            return;

        computeEtatCourant();

        //Cacher les asteroides pour le premier type d'expérience
        //Cacher apres une reaction
        if (explicationsCacher && ((etatCourant & Etats.SANS_VISUEL) > 0) && (stats.getNombreReactions() == stats.getTotalExplosions())) {
            // Pauses only after the player is back in place, then stops the run and shows the
            // hidden-mode panel; the player's next countdown sets demarre again.
            if (!refControleJoueur.enDeplacement) {
                stats.demarre = false;
                explicationsCacher = false;
                premiereExplosionCachee = true;
                refControleJoueur.cacher();
                return;
            }
        }

        //Si premiere explo
        if (premiereExplosionCachee) {
            // After the explanation pause, the spawn timer restarts and pending asteroids go back
            // to the start with their dynamite and a full countdown so the hidden series begins
            // from the top.
            premiereExplosionCachee = false;
            frameCreationDernierAsteroide = 0;
            foreach (GameObject go in asteroides) {
                go.transform.position = position;
                dynamites[go].transform.position = position + Vector3.up;
                framesRestantes[go] = framesAvantExplosion;
            }
        }

        //On affiche ou pas le nombre restants d'explosions
        if (((etatCourant & Etats.ENTRAINEMENT) > 0) || ((etatCourant & Etats.SANS_VISUEL) > 0)) {
            if ((etatCourant & Etats.ENTRAINEMENT) > 0) {
                // In training, each half of the series is counted separately: with n = 10, totals
                // 0 to 4 show 5 − total and totals 5 to 9 show 10 − total.
                bool appel = (stats.getTotalExplosions() < (intervalles[0].debut + intervalles[0].fin) / 2);
                refControleJoueur.afficherResteExplosions(appel ? nombreExplosionsParSerie / 2 - stats.getTotalExplosions() : nombreExplosionsParSerie - stats.getTotalExplosions());
            }
            else {
                // Hidden series show what is left of the whole run, e.g. 50 − 43 = 7.
                refControleJoueur.afficherResteExplosions(NB_SERIES * nombreExplosionsParSerie - stats.getTotalExplosions());
            }
        }
        else {
            refControleJoueur.cacherResteExplosions();
        }

        //Cache le visuel de l'explo apres un instant
        if (fxExplosion.activeSelf && fxExplosion.GetComponent<ParticleSystem>().isStopped)
            fxExplosion.SetActive(false);

        // A new asteroid appears every framesEntreAsteroide fixed steps; with 50, that is one
        // asteroid per 50 steps.
        frameCreationDernierAsteroide++;
        if (frameCreationDernierAsteroide >= framesEntreAsteroide) {
            frameCreationDernierAsteroide = 0;
            GameObject asteroide = reserve.obtenir("asteroide", position, 2f);
            // Asteroid, dynamite, debris and explosion sprites are all hidden whenever the current
            // state has SANS_VISUEL.
            asteroide.GetComponent<SpriteRenderer>().enabled = ((etatCourant & Etats.SANS_VISUEL) == 0);
            asteroides.Add(asteroide);
            asteroide.GetComponent<DeplacementVecteur>().vecteur = Vector2.down;
            asteroide.GetComponent<DeplacementVecteur>().vitesse = vitesseGrosAsteroide;
            framesRestantes[asteroide] = framesAvantExplosion;
            // The dynamite starts one unit above, rotated 90 degrees, and moves with the same
            // vector and speed, so it stays with its asteroid.
            GameObject dynamite = reserve.obtenir("dynamite", position + Vector3.up, Quaternion.Euler(0, 0, 90), 1f);
            dynamite.GetComponent<DeplacementVecteur>().vecteur = Vector2.down;
            dynamite.GetComponent<DeplacementVecteur>().vitesse = vitesseGrosAsteroide;
            dynamite.GetComponent<SpriteRenderer>().enabled = ((etatCourant & Etats.SANS_VISUEL) == 0);
            dynamites[asteroide] = dynamite;
        }
        aDetruire=null;
        foreach (GameObject go in asteroides) {
            // The dynamite animation starts when the count hits framesDeclenchementDynamite. With
            // INDIQUE_SENS set, the side sound plays early at framesAvantVisuel, which fixes
            // explosionDroite before the blast.
            framesRestantes[go]--;
            if (framesRestantes[go] == framesDeclenchementDynamite) {
                GameObject dynamite = dynamites[go];
                dynamite.GetComponent<Animator>().SetBool("trig", true);
            }

            if (((etatCourant & Etats.INDIQUE_SENS) > 0) && (framesRestantes[go] == framesAvantVisuel)) {
                generateExplosion(true, true);
            }

            if (framesRestantes[go] == 0)
                aDetruire = go;
        }
        
        // The dynamite is looked up before its entry is removed; both objects return to the pool,
        // and the dynamite's animator flag is reset for reuse.
        if (aDetruire != null) {
            aExplose = true;
            asteroides.Remove(aDetruire);
            framesRestantes.Remove(aDetruire);
            reserve.rendre(aDetruire);
            GameObject dynamite = dynamites[aDetruire];
            dynamite.GetComponent<Animator>().SetBool("trig", false);
            dynamites.Remove(aDetruire);
            reserve.rendre(dynamite);

            //Si pas de visuel gauche droite
            if ((etatCourant & Etats.INDIQUE_SENS) == 0) {
                // Without an early side cue, the side is decided at the blast: in training, right
                // for the first half of the series and left for the second; otherwise random.
                if ((etatCourant & Etats.ENTRAINEMENT) > 0) {
                    generateExplosion(false, (stats.getTotalExplosions() < (intervalles[0].debut + intervalles[0].fin) / 2));
                }
                else {
                    generateExplosion(true, true);
                }
            }

            // Debris fans out between an inner point at x = ±1 on limiteGauche's height and the
            // outer limit of the chosen side.
            Vector3 limiteGaucheV = new Vector3(0,limiteGauche.y);
            Vector3 limiteDroiteV;
            Vector3 debut=aDetruire.transform.position;

            //Active le visuel de l'explosion si besoin
            fxExplosion.SetActive((etatCourant & Etats.SANS_VISUEL)==0);
            fxExplosion.transform.position = debut;
            fxExplosion.GetComponent<ParticleSystem>().Play();
            
            if (explosionDroite)
            {
                // The inner limit moves one unit right here and one unit left in the else
                // branch, so debris stays on the chosen side.
                limiteGaucheV.x += 1;
                limiteDroiteV = limiteDroite;
                creationDebris(debut, limiteGaucheV, limiteDroiteV);
            }
            else
            {
                limiteGaucheV.x -= 1;
                limiteDroiteV = limiteGauche;
                creationDebris(debut, limiteDroiteV, limiteGaucheV);
            }
            
            // Points the explosion sprite from the blast toward the middle of the two limits; e.g.
            // blast (0,4), right side, limiteGauche (−6,−4), limiteDroite (6,−4) gives limits
            // (1,−4) and (6,−4) and midpoint (3.5,−4).
            Quaternion rotation = Quaternion.FromToRotation(Vector2.right, ((limiteDroiteV + limiteGaucheV) / 2) - debut);

            //On décale un peu le départ de l'explosion
            debut += 2 * ((debut - (limiteDroiteV + limiteGaucheV) / 2)).normalized;

            // After the shift, the sprite starts 2 units from the blast on the side away from that
            // midpoint, in the example up and to the left.
            explosion = reserve.obtenir("explosion", debut, rotation, 1f);
            explosion.GetComponent<SpriteRenderer>().enabled = ((etatCourant & Etats.SANS_VISUEL) == 0); 
            explosion.GetComponent<Animator>().SetBool("exploser", true);
            // This raises the total that selects the series and that ends the run.
            stats.addExplosion(Time.realtimeSinceStartup);
        }
        else {
            explosion = null;
        }
    }

    private void creationDebris (Vector3 debut, Vector3 lG, Vector3 lD) 
    {
        // Unity's integer Random.Range excludes the maximum, so the +1 makes maxDebris reachable;
        // e.g. 3 and 6 give 3 to 6 pieces.
        int nombreDebris = Random.Range(minDebris, maxDebris+1);
        for(int i = 0; i < nombreDebris; i++) {
            float alea = Random.value;
            // Each piece heads toward a random point on the segment between the two limits.
            Vector3 vecteur = (alea * lG + (1-alea) * lD - debut).normalized;
            // Debris are pooled asteroids with a random tilt of 0 to 90 degrees and a scale from
            // 0.5 to 1.
            GameObject go = reserve.obtenir("asteroide", debut, Quaternion.Euler(0, 0, Random.Range(0,91)), Random.Range(0.5f,1f));
            go.GetComponent<DeplacementVecteur>().vecteur = vecteur;
            // Speed is drawn between the big and small asteroid speeds.
            go.GetComponent<DeplacementVecteur>().vitesse = Random.Range(vitesseGrosAsteroide, vitessePetitAsteroide);
            go.GetComponent<SpriteRenderer>().enabled = ((etatCourant & Etats.SANS_VISUEL) == 0);
        }
    }
}
