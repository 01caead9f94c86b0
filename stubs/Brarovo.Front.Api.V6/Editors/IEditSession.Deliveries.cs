// Stand-in for the Front's plugin API contract, versions 6 and 7: the delivery changes an edit session records.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>
        /// A delivery order of a delivery order type for a client (version 7 also takes none); a courier delivery needs an
        /// address, a pickup has none.
        /// Both ids must not be empty; the checks are those of SubmitChanges. It needs at least one guest.
        /// </summary>
#if V7
        INewDeliveryOrderStub CreateDeliveryOrder(Guid orderId, Guid deliveryId, int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator, TimeSpan? duration, bool flag = false);

        /// <summary>A delivery order with new ids.</summary>
        INewDeliveryOrderStub CreateDeliveryOrder(int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator);

        /// <summary>A delivery order with new ids, in the named form the printed orders suite uses; the suites pass false
        /// for <paramref name="service"/>, whose meaning is not shown.</summary>
        INewDeliveryOrderStub CreateDeliveryOrder(int deliveryOrderCustomNumber, DateTime startTime, string phone, AddressDto orderAddress,
            DateTime pickedUpTime, IOrderType orderType, IClientStub client, IUser user, TimeSpan timeSpan, bool service);

        /// <summary>A client with an address (null for none), in the named form the printed orders suite uses.</summary>
        INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, AddressDto address, DateTime? birthday);
#else
        INewDeliveryOrderStub CreateDeliveryOrder(Guid orderId, Guid deliveryId, int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator, TimeSpan? duration);

        /// <summary>A delivery order with new ids; the parameters bear the names the compound items suite gives them.</summary>
        INewDeliveryOrderStub CreateDeliveryOrder(int? number, DateTime openTime, string phone, AddressDto customerAddress,
            DateTime deliveryExpectedTime, IOrderType orderType, IClientStub customerId, IUser deliveryManager, TimeSpan? cookingDuration);
#endif

        void ChangeDeliveryPhone(string phone, IDeliveryOrderStub deliveryOrder);

        void ChangeDeliveryAddress(AddressDto address, IDeliveryOrderStub deliveryOrder);

        /// <summary>The suites always pass true for <paramref name="flag"/>; what it switches is not shown.</summary>
        void ChangeDeliveryCourier(bool flag, IDeliveryOrderStub deliveryOrder, IUser courier);

        void ChangeDeliveryProblemStatus(bool hasProblem, IDeliveryOrderStub deliveryOrder);

        void ChangeDeliveryProblemComment(string problemComment, IDeliveryOrderStub deliveryOrder);

        void ChangeDeliveryComment(string comment, IDeliveryOrderStub deliveryOrder);

        void ChangeDeliveryExpectedDeliverTime(DateTime expectedDeliverTime, IDeliveryOrderStub deliveryOrder);

        void ChangeDeliverySplitBetweenPersons(bool splitBetweenPersons, IDeliveryOrderStub deliveryOrder);

        void ChangeDeliveryMarketingSource(IDeliveryOrderStub deliveryOrder, IMarketingSource marketingSource);

        /// <summary>At most 20 characters; set once.</summary>
        void ChangeOrderOriginName(string originName, IOrderStub order);

        /// <summary>Not below the number of guests the order has.</summary>
        void ChangeEstimatedOrderGuestsCount(int estimatedGuestsCount, IOrderStub order);
    }
}
