namespace IS.DaldeNia.Platform.Common.Delegates
{
    /// <summary>
    /// Records status 8 of a portal statement once its charge is sent.
    /// </summary>
    public delegate void CreateEpguStatus8WithSend(string pguId, SetStatusEPGUSmev3Delegate setStatusEPGUSmev3Delegate);
}
