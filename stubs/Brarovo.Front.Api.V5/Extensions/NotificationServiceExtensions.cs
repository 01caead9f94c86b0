// Stand-in for the Front's plugin API contract, version 5: subscribing plain functions to notifications.
using System;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Print;

namespace Brarovo.Front.Api.V5.Extensions
{
    public static class NotificationServiceExtensions
    {
        /// <summary>Subscribes <paramref name="handler"/>, wrapped in a handler that the Front can call back across
        /// processes (the plugin's IPC channel must accept callbacks); see
        /// <see cref="INotificationService.SubscribeOnBillChequePrinting(IBillChequePrintingHandler)"/>.</summary>
        public static IDisposable SubscribeOnBillChequePrinting(this INotificationService notificationService, Func<IOrder, Document> handler)
        {
            if (notificationService == null)
                throw new ArgumentNullException(nameof(notificationService));
            return notificationService.SubscribeOnBillChequePrinting(new BillChequePrintingHandler(handler));
        }
    }
}
