namespace bounce
{
    /// <summary>
    /// Assets and helpers that set themselves up in Initialize, called by their owner before use.
    /// </summary>
    public interface IInitializable
    {
        void Initialize();
    }
}
