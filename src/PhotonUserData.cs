/// <summary>
/// Plain field holder for one player's ids, names, avatar, flag, isWite and level.
/// </summary>
public class PhotonUserData
{
    public int UserID;
    public string Username;
    public string UsernameUI;
    public int AvatarID;
    public int FlagId;
    public bool isWite;
    public int serverID;
    public int Level;
}
