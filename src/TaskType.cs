/// <summary>
/// Kinds of task. TaskTemplate falls back to beat when a row's type text does not parse.
/// </summary>
public enum TaskType
{
    beat,
    win,
    pass,
    fullBloodPass,
    accelerate,
    coin,
    meters,
    treasure
}
