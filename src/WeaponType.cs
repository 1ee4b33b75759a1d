/// <summary>
/// Lists weapon kinds; None is the zero value, so an unset field holds it.
/// </summary>
public enum WeaponType
{
    None,
    gun,
    stick
}
