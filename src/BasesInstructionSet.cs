namespace Enterprise.UpdaterFacade
{
    /// <summary>
    /// The values are fixed at 0, 1 and 2, so their numeric form is stable for serialization and
    /// casts.
    /// </summary>
    public enum BasesInstructionSet
    {
        X86 = 0, 
        X64,
        //Both bases kinds
        All
    }
}
