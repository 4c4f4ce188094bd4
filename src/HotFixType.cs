    /// <summary>
    /// Hot-fix execution modes; no member is zero, so default(HotFixType) matches none.
    /// </summary>
    public enum HotFixType
    {
        Reflector = 1,
        ILRunTime = 2
    }
