/*
 * Moves the player sprite out to one side and back after each explosion, driven by the arrow keys
 * or a screen touch. Each move is scored as a reaction in the statistics, with the time, trend and
 * success count shown on screen. The script also owns the start, countdown, pause, hidden-mode and
 * remaining-explosions panels, and sets stats.demarre when a countdown ends. ControleAsteroides
 * pauses the run for hidden mode through cacher and reads enDeplacement. This script ends the run
 * once the delay after the last explosion has passed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControleJoueur : MonoBehaviour
{
    [Tooltip("Vitesse de déplacement du joueur")]
    public float vitesse;

    [Tooltip("Borne gauche")]
    public float limiteGauche;

    [Tooltip("Borne droite")]
    public float limiteDroite;

    /// <summary>
    /// True from an accepted reaction until the sprite is back at departX; new input is ignored
    /// meanwhile.
    /// </summary>
    public bool enDeplacement { get; private set; }
    /// <summary>
    /// Signed step per fixed frame: −vitesse toward the left limit, +vitesse toward the right.
    /// </summary>
    private float vitesseRelative;
    /// <summary>
    /// Set once the outbound target is reached; the same step is then subtracted to come back.
    /// </summary>
    private bool enRetour;

    [Tooltip("Son deplacement à gauche")]
    public AudioClip sonDeplacementGauche;

    [Tooltip("Son deplacement à droite")]
    public AudioClip sonDeplacementDroite;

    [Tooltip("Reference vers l'entite des asteroides")]
    public GameObject refAsteroides;
    /// <summary>
    /// departX is the start x recorded in Start; arriveeX is the target of the current move.
    /// </summary>
    private float departX, arriveeX;
    private AsteroidSoundControler.SoundFx sonDeplacement;
    private ControleAsteroides controleurAsteroides;

    private Statistiques stats;

    private LogControler log;

    private void Awake()
    {
        log = LogControler.GetInstance();
    }

    /// <summary>
    /// Fraction of the mean within which a reaction time counts as stationary.
    /// </summary>
    [Tooltip("Pourcentage stationnaire")]
    public float pourcentage;

    [Tooltip("Zone texte reaction moyenne")]
    public Text reactionMoyenne;

    [Tooltip("Zone texte de réussites")]
    public Text zoneReussites;

    [Tooltip("Zone texte du compte à rebours")]
    public Text zoneCountdown;

    [Tooltip("Zone image de tendance")]
    public Image tendance;

    [Tooltip("Reference sprite stationnaire")]
    public Sprite refStationnaire;

    [Tooltip("Reference sprite hausse")]
    public Sprite refHausse;
    [Tooltip("Reference sprite baisse")]
    public Sprite refBaisse;

    [Tooltip("Panel de fin")]
    public GameObject panelFin;

    [Tooltip("Panel de début")]
    public GameObject panelDebut;

    [Tooltip("Panel de pause")]
    public GameObject panelPause;

    [Tooltip("Panel de compte à rebours")]
    public GameObject panelCountdown;

    [Tooltip("Panel du mode sans visuel")]
    public GameObject panelSansVisuel;

    [Tooltip("Panel reste explosions")]
    public GameObject panelResteExplosions;

    [Tooltip("Zone texte du nombre restant d'explosions")]
    public Text zoneResteExplosions;

    /// <summary>
    /// Seconds left on the countdown; 3.9 shows 3 for about 0.9 s, then 2 and 1, with "GO !" below
    /// one second.
    /// </summary>
    private float countdown;

    private void Start()
    {
        GetComponent<SpriteRenderer>().enabled = true;

        countdown = 3.9f;
        zoneCountdown.text = (Mathf.FloorToInt(countdown)).ToString();

        enDeplacement = enRetour = false;
        departX = transform.position.x;
        arriveeX = transform.position.x;
        controleurAsteroides = refAsteroides.GetComponent<ControleAsteroides>();
        stats = Statistiques.getInstance();

        // Opens a new write log named for the current stage; it is stopped on quit or at the end
        // of the run.
        string logName = log.GetNewLogName(StageSettingsControler.GetInstance().GetCurrentStage());
        log.StartLog(logName, LogControler.Mode.WRITER);
        log.StartGame(StageSettingsControler.GetInstance().GetCurrentStage());
    }

    //Fonction pour le clic sur le bouton commencer
    public void commencer() {
        panelDebut.SetActive(false);
        panelCountdown.SetActive(true);
        Time.timeScale = 1.0f;
    }

    //Fonction pour le clic sur le bouton retour
    public void retour() {
        Time.timeScale = 1.0f;
        ApplicationControler.GetInstance().LoadScene(Data.StageId.MENU);
    }

    //Fonction pour le clic sur le bouton continuer
    public void continuer() {
        panelPause.SetActive(false);
        Time.timeScale = 1.0f;
    }

    //Met en pause et affiche le panel du mode sans visuel
    public void cacher() {
        // A zero timeScale freezes every movement that is scaled by it; Update still runs and
        // waits on the open panel.
        Time.timeScale = 0;
        panelSansVisuel.SetActive(true);
    }

    //Fonction pour le clic sur le bouton continuer mode sans visuel
    public void debuterCacher() {
        // Hides the player sprite for the hidden series and rearms the same countdown as Start.
        GetComponent<SpriteRenderer>().enabled = false;

        countdown = 3.9f;
        zoneCountdown.text = (Mathf.FloorToInt(countdown)).ToString();
        
        panelSansVisuel.SetActive(false);
        panelCountdown.SetActive(true);
        Time.timeScale = 1.0f;
    }

    //Afficher le panel reste explosions
    public void afficherResteExplosions(int reste) {
        panelResteExplosions.SetActive(true);
        zoneResteExplosions.text = reste.ToString();
    }

    //Cache le panel reste explosions
    public void cacherResteExplosions() {
        panelResteExplosions.SetActive(false);
    }

    //Fonction appel quit app
    private void OnApplicationQuit () {
        log.StopLog();
    }

    private void Update()
    {
        // Until demarre is set, there is no input or movement; the countdown uses deltaTime, so it
        // only advances with the start and hidden panels closed and time running.
        if (!stats.demarre) {
            //Attendre tant que les panels ne sont pas fermés
            if (panelDebut.activeSelf || panelSansVisuel.activeSelf)
                return;
            
            countdown -= Time.deltaTime; 
            if (countdown <= 0) {
                panelCountdown.SetActive(false);
                stats.demarre = true;
            }
            else {
                zoneCountdown.text = countdown < 1 ? ("GO !") : (Mathf.FloorToInt(countdown)).ToString();
                return;
            }
        }

        // Pause stops time; continuer restores it.
        if ((Input.GetKeyDown(KeyCode.Escape)) || (Input.GetKeyDown(KeyCode.P))) {
            panelPause.SetActive(true);
            Time.timeScale = 0.0f;
        }

        if (!enDeplacement)
        {
            bool gauche = false, droite = false;
            // Touches are ignored until the first explosion, and a finger kept on the screen counts
            // once; the screen centre at x = 0 splits left from right.
            if (Input.touchCount > 0 && (stats.getTotalExplosions() > 0) && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                Touch touch = Input.GetTouch(0);
                
                Vector3 position = Camera.main.ScreenToWorldPoint(touch.position);
                gauche = (position.x < 0);
                droite = (position.x > 0);
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
                droite = true;
            if (Input.GetKeyDown(KeyCode.LeftArrow))
                gauche = true;
            
            float temps=0;
            bool explosionDroite=false;
            if (gauche)
            {
                // A move is accepted only while the latest explosion is flagged; otherwise Update
                // returns before refreshing the success text.
                if(!controleurAsteroides.aExplose)
                    return;
                temps = Time.realtimeSinceStartup;
                explosionDroite = controleurAsteroides.explosionDroite;
                // The flag passed is true when the move goes away from the explosion side, i.e.
                // left while explosionDroite is set or right while it is not; the returned time is
                // the one displayed.
                temps = stats.addReaction(explosionDroite, temps);
                enDeplacement = true;
                arriveeX = limiteGauche;
                vitesseRelative = -vitesse;
                sonDeplacement = AsteroidSoundControler.SoundFx.DEPLAC_GAUCHE;
            }
            // If both sides are set in one frame, both branches record a reaction and this one
            // sets the final target to the right.
            if (droite)
            {
                if (!controleurAsteroides.aExplose)
                    return;
                temps = Time.realtimeSinceStartup;
                explosionDroite = controleurAsteroides.explosionDroite;
                temps = stats.addReaction(!explosionDroite, temps);
                enDeplacement = true;
                arriveeX = limiteDroite;
                vitesseRelative = vitesse;
                sonDeplacement = AsteroidSoundControler.SoundFx.DEPLAC_DROITE;
            }
            if (enDeplacement) {
                AsteroidSoundControler.GetInstance().SetPan(0, this.gameObject);
                AsteroidSoundControler.GetInstance().PlaySoundEffect (sonDeplacement, gameObject);
                //modification tendance;
                float moyenne = stats.getMoyenne();
                // Time × 1000 with two decimals.
                reactionMoyenne.text = (temps*1000).ToString("0.00");
                // Example: mean 0.5 and pourcentage 0.1 give a 0.05 band, so 0.47 is stationary,
                // 0.40 shows a drop and 0.60 a rise.
                if (Mathf.Abs(moyenne - temps) < moyenne*pourcentage) {
                    tendance.sprite = refStationnaire;
                }
                else if (temps < moyenne){
                    tendance.sprite = refBaisse;
                }
                else {
                    tendance.sprite = refHausse;
                }
            }   
            
            
        }

        // Both counts are padded to two digits, e.g. 7 successes of 12 shows "07/12".
        zoneReussites.text = (stats.sommeReussites < 10 ? "0" : "") + stats.sommeReussites + "/" + (stats.getTotalExplosions() < 10 ? "0" : "") + stats.getTotalExplosions();
    }

    private void FixedUpdate()
    {
        if (!stats.demarre)
            return;
        

        if (enDeplacement) {
            Vector3 pos = transform.position;
            // Each target is snapped to when it is less than vitesse away; e.g. vitesse 0.5 from 0
            // to 2 goes 0.5, 1, 1.5, 2, then the next step sets enRetour.
            if (enRetour) {
                //Test si change la valeur de x selon le signe        
                if (Mathf.Abs(pos.x - departX) < vitesse)
                {
                    pos.x = departX;
                    enRetour = false;
                    enDeplacement = false;
                }
                else {
                    pos.x -= vitesseRelative * Time.timeScale;
                }
            }
            else {
                if (Mathf.Abs(pos.x - arriveeX) < vitesse)
                {
                    pos.x = arriveeX;
                    enRetour = true;
                }
                else {
                    pos.x += vitesseRelative * Time.timeScale;
                }
            }

            transform.position = pos;
        }

        // Once all explosions are done and real time passes the last explosion plus the gap
        // between the last two, the run uploads stats, closes the log and loads the menu.
        if ((stats.getTotalExplosions() >= controleurAsteroides.nombreExplosionsFinSimulation) &&
            (Time.realtimeSinceStartup > stats.getTempsDerniereExplosion() + stats.getTempsEntreDeuxDerniersExplosions())) {
            panelFin.SetActive(true);
            stats.upload();
            log.StopLog();
            ApplicationControler.GetInstance().StageFinishedCorrectly();
            ApplicationControler.GetInstance().LoadScene(Data.StageId.MENU);
        }
    }

    public void OnTriggerEnter2D(Collider2D collision)
    {
        // Anything that touches the player returns to the pool and marks the last reaction as
        // failed.
        ReserveGameObjects.getInstance().rendre(collision.gameObject);
        stats.echecDerniereReaction();
    }
}
