/*
 * A KBK code with its PaymentGroup, which KbkDAO.GetKBKOnCode loads eagerly.
 */
namespace IS.DaldeNia.Core.Data
{
    public class KBK
    {
        public long Id { get; set; }
        public string Code { get; set; }
        public PaymentGroup PaymentGroup { get; set; }
    }
}
