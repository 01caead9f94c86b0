// Stand-in for the Front's plugin API contract, version 5: the notification service, which calls back
// handlers that plugins subscribe.
using System;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Print;

namespace Brarovo.Front.Api.V5
{
    public interface INotificationService
    {
        /// <summary>
        /// Calls <paramref name="handler"/> before a bill cheque of an order is printed, until the returned
        /// subscription is disposed; a handler may dispose its subscription while it is being called. Plugins pass
        /// a function through the extension method of the same name, which wraps it in a
        /// <see cref="BillChequePrintingHandler"/>.
        /// </summary>
        IDisposable SubscribeOnBillChequePrinting(IBillChequePrintingHandler handler);
    }

    /// <summary>A handler that lives in the plugin's process and that the Front calls back over remoting.</summary>
    public interface IBillChequePrintingHandler
    {
        /// <summary>Gets the order whose bill cheque is about to be printed; returns a document whose markup the
        /// Front adds to the bill cheque, or null to leave the cheque as it is.</summary>
        Document Handle(IOrder order);
    }

    /// <summary>Wraps a plugin's function so that the Front can call it back: it stays in the plugin's process and
    /// crosses by reference.</summary>
    public sealed class BillChequePrintingHandler : MarshalByRefObject, IBillChequePrintingHandler
    {
        private readonly Func<IOrder, Document> handler;

        public BillChequePrintingHandler(Func<IOrder, Document> handler)
        {
            this.handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        public Document Handle(IOrder order)
        {
            return handler(order);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
