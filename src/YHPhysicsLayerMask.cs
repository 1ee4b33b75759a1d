/// <summary>
/// Named numbers from 8 to 13; Opponent reuses Walker's value 10, so the two compare equal.
/// </summary>
public enum YHPhysicsLayerMask
{
    Motor = 8,
    Vehicle = 9,
    Walker = 10,
    Obstacle = 11,
    Boundary = 12,
    AccelerationRibbon = 13,
    Opponent = Walker
}
