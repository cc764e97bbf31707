/// <summary>Scene 1: the main menu.</summary>
public static class MenuScene
{
    public static void Build(HostSettings settings)
    {
        global::Build.Obj("MainMenu");
    }
}
