/// <summary>
/// Settings of the current stage, the one that ApplicationControler last loaded; one for the whole
/// application.
/// </summary>
public class StageSettingsControler
{
    private static StageSettingsControler instance;

    private Data.StageId stageCourant;

    public static StageSettingsControler GetInstance()
    {
        if (instance == null)
            instance = new StageSettingsControler();
        return instance;
    }

    public Data.StageId GetCurrentStage()
    {
        return stageCourant;
    }

    public void SetCurrentStage(Data.StageId stage)
    {
        stageCourant = stage;
    }
}
