/// <summary>
/// The three levels of computer opponent, from Easy to Hard.
/// </summary>
public enum AIDifficultyEnum
{
    Easy,
    Medium,
    Hard
}
