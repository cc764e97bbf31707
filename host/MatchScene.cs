/// <summary>Scene 2: the match.</summary>
public static class MatchScene
{
    public static void Build(HostSettings settings)
    {
        global::Build.Obj("Match");
    }
}
