// Stand-in for the Front's plugin API contract, versions 6 and 7: what a cheque needs besides the payment.
using System;

namespace Brarovo.Front.Api.Data.Common
{
    /// <summary>Whether a receipt is printed, and the e-mail address it is sent to; crosses to the Front by value.</summary>
    [Serializable]
    public class ChequeAdditionalInfo
    {
#if V7
        public ChequeAdditionalInfo(bool printReceipt, string email)
        {
            NeedReceipt = printReceipt;
            Email = email;
        }
#endif

        public bool NeedReceipt { get; set; }
        public string Email { get; set; }
    }
}
