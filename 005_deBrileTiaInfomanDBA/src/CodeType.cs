namespace de.BrileTia.Infoman.DBA
{
    /// <summary>
    /// How <see cref="CodeEingabe.GetIdentFromString"/> read an input.
    /// </summary>
    public enum CodeType
    {
        Unknown = 0,
        Normalident = 1,
        Code39 = 2
    }
}
