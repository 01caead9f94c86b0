// Front stand-in: how the Front names the rights that the suites see named in a refusal.
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    public static class Rights
    {
        private static readonly Dictionary<Right, (string Code, string LocalName)> Names = new Dictionary<Right, (string, string)>
        {
            [Right.OrderOnOccupiedTable] = ("F_OMO", "Открывать несколько заказов на один стол"),
            [Right.BillOtherWaitersOrder] = ("F_CPOTB", "Распечатывать пречек на заказы других официантов"),
            [Right.CancelBill] = ("F_CCB", "Авторизовывать опасные операции, связанные с отменой пречека"),
        };

        /// <summary>The code and the local name of a right; false for a right the suites never see named.</summary>
        public static bool TryGetName(Right right, out string code, out string localName)
        {
            var found = Names.TryGetValue(right, out var name);
            code = name.Code;
            localName = name.LocalName;
            return found;
        }
    }
}
