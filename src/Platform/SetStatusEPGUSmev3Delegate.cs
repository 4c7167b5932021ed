using System;

namespace IS.DaldeNia.Platform.Common.Delegates
{
    /// <summary>
    /// Sends a portal statement status over SMEV 3; returns the package id.
    /// </summary>
    public delegate string SetStatusEPGUSmev3Delegate(string pguId, string inspectorName, string text, DateTime statusDate, int statusCode, string inspectorateCode);
}
