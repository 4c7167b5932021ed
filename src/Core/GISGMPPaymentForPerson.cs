namespace IS.DaldeNia.Core.Data
{
    /// <summary>
    /// A payment read from vwGISGMPPayment for a person.
    /// </summary>
    public class GISGMPPaymentForPerson : GISGMPPayment
    {
    }
}
