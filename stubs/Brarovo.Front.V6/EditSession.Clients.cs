// Front stand-in: the client and delivery changes that the edit session of API version 6 (or 7) records (past a
// client's first ones), and the delivery a submit created.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    internal sealed partial class Stub : INewDeliveryOrderStub
    {
    }

    internal sealed partial class EditSession
    {
        /// <summary>Version 6 refuses a delivery without a client; version 7 takes one.</summary>
#if V7
        private const bool ClientRequired = false;
#else
        private const bool ClientRequired = true;
#endif

        private static Guid? OptionalId(object entityOrStub, string name)
        {
            return entityOrStub == null ? (Guid?)null : Id(entityOrStub, name);
        }

        private static Address Address(AddressDto address)
        {
            if (address == null)
                return null;
            return new Address
            {
                StreetId = address.StreetId,
                RegionId = address.RegionId == Guid.Empty ? (Guid?)null : address.RegionId,
                House = address.House,
                Building = address.Building,
                Flat = address.Flat,
                Entrance = address.Entrance,
                Floor = address.Floor,
                Doorphone = address.Doorphone,
                AdditionalInfo = address.AdditionalInfo,
                Index = address.Index,
            };
        }

        private void ChangeClient(IClientStub client, Action<Client> change)
        {
            Add(user => restaurant.ChangeClient(user, OptionalId(client, nameof(client)), change));
        }

        public void ChangeClientCardNumber(string cardNumber, IClientStub client)
        {
            ChangeClient(client, c => restaurant.SetCardNumber(c, cardNumber));
        }

        public void ChangeClientBirthDate(DateTime? birthDate, IClientStub client)
        {
            ChangeClient(client, c => c.Birthday = birthDate);
        }

        public void ChangeClientEmails(IReadOnlyList<EmailDto> emails, IClientStub client)
        {
            var values = emails?.Select(email => email?.EmailValue).ToList();
            ChangeClient(client, c => restaurant.SetEmails(c, values));
        }

        public void ChangeClientAddresses(IReadOnlyList<AddressDto> addresses, int defaultAddressIndex, IClientStub client)
        {
            var list = addresses?.Select(Address).ToList();
            ChangeClient(client, c => restaurant.SetAddresses(c, list, defaultAddressIndex));
        }

#if V7
        public INewDeliveryOrderStub CreateDeliveryOrder(Guid orderId, Guid deliveryId, int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator, TimeSpan? duration, bool flag = false)
#else
        public INewDeliveryOrderStub CreateDeliveryOrder(Guid orderId, Guid deliveryId, int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator, TimeSpan? duration)
#endif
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
            return Add(stub, user => restaurant.CreateDelivery(user, orderId, deliveryId, number, createTime, phone, deliveryAddress,
                expectedDeliverTime, OptionalId(orderType, nameof(orderType)), OptionalId(client, nameof(client)),
                OptionalId(deliveryOperator, nameof(deliveryOperator)), duration, ClientRequired));
        }

#if V7
        public INewDeliveryOrderStub CreateDeliveryOrder(int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator)
        {
            return CreateDeliveryOrder(Guid.NewGuid(), Guid.NewGuid(), number, createTime, phone, address, expectedDeliverTime, orderType, client, deliveryOperator, null);
        }
#else
        public INewDeliveryOrderStub CreateDeliveryOrder(int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator, TimeSpan? duration)
        {
            return CreateDeliveryOrder(Guid.NewGuid(), Guid.NewGuid(), number, createTime, phone, address, expectedDeliverTime, orderType, client, deliveryOperator, duration);
        }
#endif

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
            Add(user => restaurant.ChangeDeliveryCourier(user, Id(deliveryOrder, nameof(deliveryOrder)), OptionalId(courier, nameof(courier))));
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
            Add(user => restaurant.ChangeDeliveryExpectedDeliverTime(user, Id(deliveryOrder, "deliveryOrder"), expectedDeliverTime));
        }

        public void ChangeDeliverySplitBetweenPersons(bool splitBetweenPersons, IDeliveryOrderStub deliveryOrder)
        {
            ChangeDelivery(deliveryOrder, delivery => delivery.SplitBetweenPersons = splitBetweenPersons);
        }

        public void ChangeDeliveryMarketingSource(IDeliveryOrderStub deliveryOrder, IMarketingSource marketingSource)
        {
            Add(user => restaurant.ChangeDeliveryMarketingSource(user, Id(deliveryOrder, nameof(deliveryOrder)), OptionalId(marketingSource, nameof(marketingSource))));
        }

        public void ChangeOrderOriginName(string originName, IOrderStub order)
        {
            Add(user => restaurant.ChangeOrderOriginName(user, Id(order, nameof(order)), originName));
        }

        public void ChangeEstimatedOrderGuestsCount(int estimatedGuestsCount, IOrderStub order)
        {
            Add(user => restaurant.ChangeEstimatedOrderGuestsCount(user, Id(order, nameof(order)), estimatedGuestsCount));
        }
    }

    internal sealed partial class SubmittedEntities
    {
        public IDeliveryOrder Get(INewDeliveryOrderStub stub) => (IDeliveryOrder)Get((object)stub);
    }
}
