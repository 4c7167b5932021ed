/*
 * A payment group that holds only its key; KBK and the payment records refer to it.
 */
namespace IS.DaldeNia.Core.Data
{
    public class PaymentGroup
    {
        public long Id { get; set; }
    }
}
