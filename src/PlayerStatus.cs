/// <summary>
/// Three named constants, isJoining, isIdle and isLeaving, with values 0, 1 and 2.
/// </summary>
public enum PlayerStatus
{
    isJoining,
    isIdle,
    isLeaving
}
