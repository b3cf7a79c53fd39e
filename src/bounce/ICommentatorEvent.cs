namespace bounce
{
    /// <summary>
    /// Marks the signals the commentator listens to: CommentatorManager subscribes to this
    /// interface on the SignalBus (AbstractFire reaches it) and picks a behaviour by the event's
    /// runtime type.
    /// </summary>
    public interface ICommentatorEvent
    {
    }
}
