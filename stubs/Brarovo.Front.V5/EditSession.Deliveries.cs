// Front stand-in: the delivery changes (and the client changes past the first ones) that the edit session of API
// version 5 records, and the delivery orders a submit created.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class Stub : INewDeliveryOrderStub
    {
    }

    internal sealed partial class EditSession
    {
        /// <summary>Version 5 refuses a delivery without a client.</summary>
        private const bool ClientRequired = true;

        private void Add(Action<User> change)
        {
            Changes.Add(change);
        }

        private void ChangeClient(IClientStub client, Action<Client> change)
        {
            var clientId = OptionalId(client);
            Add(user => restaurant.ChangeClient(user, clientId, change));
        }

        public void ChangeClientEmails(List<EmailDto> emails, IClientStub client)
        {
            var values = emails?.Select(email => email?.EmailValue).ToList();
            ChangeClient(client, c => restaurant.SetEmails(c, values));
        }

        public void ChangeClientBirthDate(DateTime? birthDate, IClientStub client)
        {
            ChangeClient(client, c => c.Birthday = birthDate);
        }

        public INewDeliveryOrderStub CreateDeliveryOrder(Guid orderId, Guid deliveryId, int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator, TimeSpan? duration)
        {
            var deliveryAddress = Address(address);
            var stub = new Stub(null, orderId)
            {
                // A delivery is checked complete once every change of its submit is applied.
                Read = r =>
                {
                    r.CheckDeliveryComplete(orderId);
                    return new DeliveryOrderEntity(r, r.Order(orderId));
                },
            };
            var orderTypeId = OptionalId(orderType);
            var clientId = OptionalId(client);
            var operatorId = OptionalId(deliveryOperator);
            return Add(stub, user => restaurant.CreateDelivery(user, orderId, deliveryId, number, createTime, phone, deliveryAddress,
                expectedDeliverTime, orderTypeId, clientId, operatorId, duration, ClientRequired));
        }

        public INewDeliveryOrderStub CreateDeliveryOrder(int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator)
        {
            return CreateDeliveryOrder(Guid.NewGuid(), Guid.NewGuid(), number, createTime, phone, address, expectedDeliverTime, orderType, client, deliveryOperator, null);
        }

        public INewDeliveryOrderStub CreateDeliveryOrder(int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator, TimeSpan? duration)
        {
            return CreateDeliveryOrder(Guid.NewGuid(), Guid.NewGuid(), number, createTime, phone, address, expectedDeliverTime, orderType, client, deliveryOperator, duration);
        }

        private void ChangeDelivery(IOrderStub order, Action<Delivery> change)
        {
            Add(user => restaurant.ChangeDelivery(user, Id(order, "deliveryOrder"), change));
        }

        public void ChangeDeliveryPhone(string phone, IDeliveryOrderStub deliveryOrder)
        {
            Add(user => restaurant.ChangeDeliveryPhone(user, Id(deliveryOrder, nameof(deliveryOrder)), phone));
        }

        public void ChangeDeliveryAddress(AddressDto address, IDeliveryOrderStub deliveryOrder)
        {
            var deliveryAddress = Address(address);
            Add(user => restaurant.ChangeDeliveryAddress(user, Id(deliveryOrder, nameof(deliveryOrder)), deliveryAddress));
        }

        public void ChangeDeliveryCourier(bool flag, IDeliveryOrderStub deliveryOrder, IUser courier)
        {
            var courierId = OptionalId(courier);
            Add(user => restaurant.ChangeDeliveryCourier(user, Id(deliveryOrder, nameof(deliveryOrder)), courierId));
        }

        public void ChangeDeliveryProblemStatus(bool hasProblem, IDeliveryOrderStub deliveryOrder)
        {
            ChangeDelivery(deliveryOrder, delivery => delivery.HasProblem = hasProblem);
        }

        public void ChangeDeliveryProblemComment(string problemComment, IDeliveryOrderStub deliveryOrder)
        {
            ChangeDelivery(deliveryOrder, delivery => delivery.ProblemComment = problemComment);
        }

        public void ChangeDeliveryComment(string comment, IDeliveryOrderStub deliveryOrder)
        {
            ChangeDelivery(deliveryOrder, delivery => delivery.Comment = comment);
        }

        public void ChangeDeliveryExpectedDeliverTime(DateTime expectedDeliverTime, IDeliveryOrderStub deliveryOrder)
        {
            Add(user => restaurant.ChangeDeliveryExpectedDeliverTime(user, Id(deliveryOrder, nameof(deliveryOrder)), expectedDeliverTime));
        }

        public void ChangeDeliverySplitBetweenPersons(bool splitBetweenPersons, IDeliveryOrderStub deliveryOrder)
        {
            ChangeDelivery(deliveryOrder, delivery => delivery.SplitBetweenPersons = splitBetweenPersons);
        }

        public void ChangeDeliveryMarketingSource(IDeliveryOrderStub deliveryOrder, IMarketingSource marketingSource)
        {
            var sourceId = OptionalId(marketingSource);
            Add(user => restaurant.ChangeDeliveryMarketingSource(user, Id(deliveryOrder, nameof(deliveryOrder)), sourceId));
        }

        public void ChangeOrderOriginName(string originName, IOrderStub order)
        {
            Add(user => restaurant.ChangeOrderOriginName(user, Id(order, nameof(order)), originName));
        }

        public void ChangeEstimatedOrderGuestsCount(int estimatedGuestsCount, IOrderStub order)
        {
            Add(user => restaurant.ChangeEstimatedOrderGuestsCount(user, Id(order, nameof(order)), estimatedGuestsCount));
        }

        public void DeletePrintedOrderItem(string comment, WriteoffOptions writeoffOptions, IOrderStub order, IOrderRootItem orderItem)
        {
            Add(user =>
            {
                if (writeoffOptions == null)
                    throw new ArgumentNullException(nameof(writeoffOptions));
                restaurant.RemovePrintedItem(user, Id(order, nameof(order)), Id(orderItem, nameof(orderItem)), comment,
                    Id(writeoffOptions.RemovalType, nameof(writeoffOptions)), writeoffOptions.Writeoff);
            });
        }
    }

    internal sealed partial class SubmittedEntities
    {
        public IDeliveryOrder Get(INewDeliveryOrderStub stub) => (IDeliveryOrder)Get((object)stub);
    }
}
