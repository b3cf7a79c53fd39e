namespace bounce
{
    /// <summary>
    /// A narrator behaviour as CommentatorManager sees it: it narrates an event when the narrator
    /// is free, and may only take note of it when the narrator is busy.
    /// </summary>
    public interface INarrable
    {
        bool m_bCanNarrateInPracticeMode { get; }

        void EvaluateNarrationEvent(ICommentatorEvent _oEvent);
        void EvaluateNarrationWhenUnavailable(ICommentatorEvent _oEvent);
    }
}
