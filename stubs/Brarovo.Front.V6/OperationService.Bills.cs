// Front stand-in: the operation service of API version 6 (or 7): bills, printed modifiers, users, streets and regions.
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public void CancelBill(ICredentials credentials, IOrder order)
        {
            Change(credentials, user => restaurant.CancelBill(user, Id(order, nameof(order))));
        }

        public void DeletePrintedOrderModifierItem(string comment, WriteoffOptions writeoffOptions, IOrder order, IOrderProductItem orderProductItem, IOrderModifierItem orderModifierItem, ICredentials credentials)
        {
            Change(credentials, user =>
            {
                if (writeoffOptions == null)
                    throw new System.ArgumentNullException(nameof(writeoffOptions));
                restaurant.RemovePrintedModifier(user, Id(order, nameof(order)), Id(orderProductItem, nameof(orderProductItem)),
                    Id(orderModifierItem, nameof(orderModifierItem)), comment, Id(writeoffOptions.RemovalType, nameof(writeoffOptions)), writeoffOptions.Writeoff);
            });
        }
    }
}
