/*
 * How an order is paid: in full (0) or through financing (1).
 */
namespace ZalveTo.Recruitment.Core.Domain
{
    public enum PaymentMode
    {
        PayInFull = 0,
        Financing = 1
    }
}
