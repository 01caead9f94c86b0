// Stand-in for the Front's plugin API contract, version 5: quick operations on orders and guests (one edit session each).
using System;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Security;

namespace Brarovo.Front.Api.V5.Extensions
{
    /// <summary>Each quick operation opens an edit session, records one change, submits it with the credentials
    /// and returns what it created.</summary>
    public static partial class OperationServiceExtensions
    {
        public static IOrderGuestItem AddOrderGuest(this IOperationService operationService, string name, IOrder order, ICredentials credentials)
        {
            var editSession = operationService.CreateEditSession();
            var guestStub = editSession.AddOrderGuest(name, order);
            return operationService.SubmitChanges(credentials, editSession).Get(guestStub);
        }

        public static IOrderGuestItem AddOrderGuest(this IOperationService operationService, Guid id, string name, IOrder order, ICredentials credentials)
        {
            var editSession = operationService.CreateEditSession();
            var guestStub = editSession.AddOrderGuest(id, name, order);
            return operationService.SubmitChanges(credentials, editSession).Get(guestStub);
        }

        public static void SetOrderType(this IOperationService operationService, IOrderType orderType, IOrder order, ICredentials credentials)
        {
            var editSession = operationService.CreateEditSession();
            editSession.SetOrderType(orderType, order);
            operationService.SubmitChanges(credentials, editSession);
        }
    }
}
