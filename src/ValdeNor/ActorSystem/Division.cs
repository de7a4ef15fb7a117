namespace ValdeNor.ActorSystem
{
    /// <summary>
    /// The sections of an action with two division points: Intro up to the first, Roop between
    /// them, Outro after the second.
    /// </summary>
    public enum Division
    {
        Intro,
        Roop,
        Outro
    }
}
