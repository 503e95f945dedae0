/*
 * The All Access payment's choice: reuse the first payment method (Same, 0) or give another one.
 */
namespace ZalveTo.Recruitment.Forms
{
    public enum UseSamePaymentState
    {
        Same,
        Different
    }
}
