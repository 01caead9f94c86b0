// Front stand-in: the edit session of API version 6 (or 7), clients, payments and discounts part.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class Stub : INewClientStub
    {
    }

    internal sealed partial class EditSession
    {
        public void AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrderStub order)
        {
            var data = Map.PaymentData(additionalData);
            Add(user => restaurant.AddPayment(user, Id(order, nameof(order)), Guid.NewGuid(), sum, Id(paymentType, nameof(paymentType)), false, data));
        }

    }

    internal sealed partial class SubmittedEntities
    {
        /// <summary>What a stub without an order stands for: a new client, or a new order.</summary>
        private static Snapshot CreateNew(Restaurant restaurant, Stub stub)
        {
            if (restaurant.State.Clients.TryGetValue(stub.Id, out var client))
                return new ClientEntity(client);
            var order = restaurant.Order(stub.Id);
            return restaurant.IsDelivery(order) ? new DeliveryOrderEntity(restaurant, order) : new OrderEntity(restaurant, order);
        }
    }

    internal static partial class Map
    {
        /// <summary>What a payment carries, as the restaurant takes it.</summary>
        public static PaymentData PaymentData(PaymentItemAdditionalData additionalData)
        {
            switch (additionalData)
            {
                case null:
                    return null;
                case CardPaymentItemAdditionalData card:
                    return new PaymentData { CardNumber = card.CardNumber };
                case CreditPaymentItemAdditionalData credit:
                    return new PaymentData { CounteragentUserId = credit.CounteragentUserId };
                case WriteoffPaymentItemAdditionalData writeoff:
                    return new PaymentData { HasReason = true, Reason = writeoff.Reason };
                default:
                    throw new ArgumentException("Unknown additional data.", nameof(additionalData));
            }
        }
    }
}
