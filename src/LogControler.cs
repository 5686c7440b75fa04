using System.IO;
using UnityEngine;

/// <summary>
/// Writes the session log in Application.persistentDataPath; one for the whole application.
/// </summary>
public class LogControler
{
    public enum Mode
    {
        WRITER
    }

    private static LogControler instance;

    private StreamWriter fichier;

    public static LogControler GetInstance()
    {
        if (instance == null)
            instance = new LogControler();
        return instance;
    }

    /// <summary>
    /// Le premier nom "STAGE_n.log" pas encore pris
    /// </summary>
    public string GetNewLogName(Data.StageId stage)
    {
        int numero = 1;
        while (File.Exists(Path.Combine(Application.persistentDataPath, stage + "_" + numero + ".log")))
            numero++;
        return stage + "_" + numero + ".log";
    }

    /// <summary>
    /// Ouvrir le log en écriture
    /// </summary>
    public void StartLog(string nom, Mode mode)
    {
        fichier = new StreamWriter(Path.Combine(Application.persistentDataPath, nom));
        fichier.AutoFlush = true;
    }

    /// <summary>
    /// Écrire le début d'une partie du stage
    /// </summary>
    public void StartGame(Data.StageId stage)
    {
        fichier.WriteLine(System.DateTime.Now.ToString("s") + " Début de la partie " + stage);
    }

    /// <summary>
    /// Fermer le log, sans effet s'il est déjà fermé
    /// </summary>
    public void StopLog()
    {
        if (fichier == null)
            return;
        fichier.WriteLine(System.DateTime.Now.ToString("s") + " Fin du log");
        fichier.Close();
        fichier = null;
    }
}
