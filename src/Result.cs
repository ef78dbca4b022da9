/// <summary>
/// Egy küldetés eredménye: GameManager.ChangeState fills it, the completed and failed screens read
/// it. A failure sets only mission and deathType.
/// </summary>
public class Result
{
    public Mission mission;
    public GameManager.eDeathType deathType;
    public float ElapsedTime;
    public int rewardStars;
    public bool completedBefore;
    public int coins;
    public float BestTime;
}
