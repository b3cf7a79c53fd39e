namespace bounce
{
    /// <summary>The names of the input setup's actions that the code names by constant.</summary>
    public static class RewiredConsts
    {
        public static class Action
        {
            public const string UICancel = "UICancel";
        }
    }
}
