/// <summary>
/// A game number with the folder it is installed in.
/// </summary>
public class Pair<TGameNumber, TPath>
{
    public TGameNumber GameNumber;
    public TPath Path;

    public Pair(TGameNumber gameNumber, TPath path)
    {
        GameNumber = gameNumber;
        Path = path;
    }
}
