// Front stand-in: the notification service of API version 5, 6 or 7 (V5, V7 defined): calls back the handlers that a plugin
// subscribes, through the plugin's own IPC channel.
using System;
#if V5
using Brarovo.Front.Api.V5;
#else
using Brarovo.Front.Api;
#endif
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed class NotificationService : RemoteObject, INotificationService
    {
        private readonly Restaurant restaurant;

        public NotificationService(Restaurant restaurant)
        {
            this.restaurant = restaurant;
        }

        public IDisposable SubscribeOnBillChequePrinting(IBillChequePrintingHandler handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            return new RemoteSubscription(restaurant.SubscribeOnBillChequePrinting(orderId =>
            {
                var order = restaurant.Locked(() => new OrderEntity(restaurant, restaurant.Order(orderId)));
                return handler.Handle(order)?.Markup?.ToString();
            }));
        }
    }

    /// <summary>A subscription that the plugin disposes across processes.</summary>
    internal sealed class RemoteSubscription : RemoteObject, IDisposable
    {
        private readonly IDisposable subscription;

        public RemoteSubscription(IDisposable subscription)
        {
            this.subscription = subscription;
        }

        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}
