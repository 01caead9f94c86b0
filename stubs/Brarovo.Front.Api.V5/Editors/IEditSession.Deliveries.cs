// Stand-in for the Front's plugin API contract, version 5: the edit session (delivery orders and their clients).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    public partial interface IEditSession
    {
        /// <summary>Checked on submit: Guid.Empty ids give ArgumentOutOfRangeException; a null phone, order type or client
        /// ArgumentNullException; a type that is no delivery, a courier delivery without address, a pickup with one or a
        /// delivery without guests ConstraintViolationException.</summary>
        INewDeliveryOrderStub CreateDeliveryOrder(Guid orderId, Guid deliveryId, int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator, TimeSpan? duration);

        /// <summary>As the overload with ids, with new ids and no cooking duration.</summary>
        INewDeliveryOrderStub CreateDeliveryOrder(int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator);        void ChangeClientEmails(List<EmailDto> emails, IClientStub client);
        void ChangeClientBirthDate(DateTime? birthDate, IClientStub client);

        /// <summary>A null phone gives ArgumentNullException on submit.</summary>
        void ChangeDeliveryPhone(string phone, IDeliveryOrderStub deliveryOrder);

        /// <summary>Checked on submit: Guid.Empty street or a blank house gives ArgumentOutOfRangeException.</summary>
        void ChangeDeliveryAddress(AddressDto address, IDeliveryOrderStub deliveryOrder);

        void ChangeDeliveryCourier(bool flag, IDeliveryOrderStub deliveryOrder, IUser courier);
        void ChangeDeliveryProblemStatus(bool hasProblem, IDeliveryOrderStub deliveryOrder);
        void ChangeDeliveryProblemComment(string problemComment, IDeliveryOrderStub deliveryOrder);
        void ChangeDeliveryComment(string comment, IDeliveryOrderStub deliveryOrder);
        void ChangeDeliveryExpectedDeliverTime(DateTime expectedDeliverTime, IDeliveryOrderStub deliveryOrder);
        void ChangeDeliverySplitBetweenPersons(bool splitBetweenPersons, IDeliveryOrderStub deliveryOrder);
        void ChangeDeliveryMarketingSource(IDeliveryOrderStub deliveryOrder, IMarketingSource marketingSource);

        /// <summary>Null gives ArgumentNullException, more than 20 characters ArgumentException, a second change
        /// InvalidOperationException.</summary>
        void ChangeOrderOriginName(string originName, IOrderStub order);

        /// <summary>Fewer than the order's guests gives ConstraintViolationException.</summary>
        void ChangeEstimatedOrderGuestsCount(int estimatedGuestsCount, IOrderStub order);

        /// <summary>As the overload with ids, with new ids.</summary>
        INewDeliveryOrderStub CreateDeliveryOrder(int? number, DateTime createTime, string phone, AddressDto address,
            DateTime expectedDeliverTime, IOrderType orderType, IClientStub client, IUser deliveryOperator, TimeSpan? duration);

        /// <summary>Removes a printed item with a removal type.</summary>
        void DeletePrintedOrderItem(string comment, WriteoffOptions writeoffOptions, IOrderStub order, IOrderRootItem orderItem);
    }
}
