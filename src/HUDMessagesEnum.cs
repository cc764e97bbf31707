/// <summary>
/// Board messages; HUDMessages.GetText gives each one its shown text.
/// </summary>
public enum HUDMessagesEnum
{
    OpponentStart,
    YouStart,
    YourTurn,
    PlayerChooseColorBlack,
    PlayerIsThinking,
    OpponentChooseColorBlack,
    OpponentIsThinking,
    OpponentDisconnected
}
