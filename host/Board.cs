/// <summary>The board in a match: what show prints of it, and the mouse drag of a piece.</summary>
public static class Board
{
    public static string Show() => "";
    public static string Drag(string from, string to) => "no board";
}
