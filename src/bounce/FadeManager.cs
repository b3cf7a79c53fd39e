namespace bounce
{
    /// <summary>
    /// Runs a screen fade as its child states, in order; the fade is finished once the last of
    /// them is reached.
    /// </summary>
    public class FadeManager : StateMachineSingleton<FadeManager>
    {
        public bool IsFadeFinished()
        {
            State oActive = getActiveChildState();
            return oActive == null || oActive == m_aoChildStates[m_aoChildStates.Count - 1];
        }
    }
}
