/// <summary>
/// Payload classes passed through EventBus, which keys handlers by their class. The empty ones only
/// signal that something happened; the others carry a player index or, for a round end, a flag.
/// </summary>
public class GameStartedEvent
{
}

public class RoundStartedEvent
{
}

public class RoundEndedEvent
{
    public bool resetViaPause;

    public RoundEndedEvent(bool resetViaPause)
    {
        this.resetViaPause = resetViaPause;
    }
}

public class PlayerWonEvent
{
    public int PlayerIndex;

    public PlayerWonEvent(int playerIndex)
    {
        PlayerIndex = playerIndex;
    }
}

public class PlayerDiedEvent
{
    public int PlayerIndex;

    public PlayerDiedEvent(int playerIndex)
    {
        PlayerIndex = playerIndex;
    }
}

public class PlayerPauseEvent
{
}

public class MakePlayerDisappear
{
    public int PlayerIndex;

    public MakePlayerDisappear(int playerIndex)
    {
        PlayerIndex = playerIndex;
    }
}
