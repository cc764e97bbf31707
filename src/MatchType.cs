/// <summary>
/// Match kinds; GameController sets isOnlineGame only for Online.
/// </summary>
public enum MatchType
{
    Offline_VSComputer,
    Offline_VSPlayer,
    Online
}
