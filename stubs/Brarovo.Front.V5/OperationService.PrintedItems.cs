// Front stand-in: the operation service of API version 5, printed modifiers and billing.
using System;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public void DeletePrintedOrderModifierItem(string comment, WriteoffOptions writeoffOptions, IOrder order, IOrderProductItem orderProductItem, IOrderModifierItem orderModifierItem, ICredentials credentials)
        {
            Change(credentials, user =>
            {
                if (writeoffOptions == null)
                    throw new ArgumentNullException(nameof(writeoffOptions));
                restaurant.RemovePrintedModifier(user, Id(order, nameof(order)), Id(orderProductItem, nameof(orderProductItem)),
                    Id(orderModifierItem, nameof(orderModifierItem)), comment, Id(writeoffOptions.RemovalType, nameof(writeoffOptions)), writeoffOptions.Writeoff);
            });
        }

        public void BillOrder(ICredentials credentials, IOrder order, int value)
        {
            Change(credentials, user => restaurant.Bill(user, Id(order, nameof(order))));
        }
    }
}
