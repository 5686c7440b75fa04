using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the stages' scenes and records the stages finished correctly; one for the whole application.
/// </summary>
public class ApplicationControler
{
    private static ApplicationControler instance;

    private HashSet<Data.StageId> stagesTermines = new HashSet<Data.StageId>();

    public static ApplicationControler GetInstance()
    {
        if (instance == null)
            instance = new ApplicationControler();
        return instance;
    }

    /// <summary>
    /// Charger la scène d'un stage, qui devient le stage courant
    /// </summary>
    public void LoadScene(Data.StageId stage)
    {
        StageSettingsControler.GetInstance().SetCurrentStage(stage);
        SceneManager.LoadScene(stage.ToString());
    }

    /// <summary>
    /// Noter le stage courant comme terminé correctement
    /// </summary>
    public void StageFinishedCorrectly()
    {
        stagesTermines.Add(StageSettingsControler.GetInstance().GetCurrentStage());
    }

    public bool IsStageFinished(Data.StageId stage)
    {
        return stagesTermines.Contains(stage);
    }
}
