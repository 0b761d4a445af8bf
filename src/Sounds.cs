/// <summary>
/// A single named constant, Hit, whose underlying value is 0.
/// </summary>
public enum Sounds
{
    Hit
}
