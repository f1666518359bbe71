/// <summary>
/// A cell in the A* search: X is the column, Y the row.
/// </summary>
public class AstarPoint
{
    public int X;
    public int Y;
    // Steps from the start, and estimated steps to the end.
    public int G;
    public int H;
    public AstarPoint ParentPoint;

    public int F
    {
        get { return G + H; }
    }

    public AstarPoint(int x, int y)
    {
        X = x;
        Y = y;
    }
}
