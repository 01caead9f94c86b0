// Front stand-in: the edit session of API version 5, payments, discounts and clients part.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Payments;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Model;

namespace Brarovo.Front.Service
{
    /// <summary>A client that an edit session creates; holds the client as it was right after the submit.</summary>
    internal sealed class ClientStub : Snapshot, INewClientStub
    {
        public ClientStub(Guid id) : base(id)
        {
        }

        public ClientEntity Created { get; set; }
    }

    internal sealed partial class EditSession
    {
        public void AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrderStub order)
        {
            var data = Map.PaymentData(additionalData);
            Changes.Add(user => restaurant.AddPayment(user, Id(order, nameof(order)), Guid.NewGuid(), sum, Id(paymentType, nameof(paymentType)), false, data));
        }

        public void AddDiscount(IDiscountType discountType, IOrderStub order)
        {
            Changes.Add(user => restaurant.AddDiscount(user, Id(order, nameof(order)), Id(discountType, nameof(discountType))));
        }

        public INewClientStub CreateClient(Guid id, string name, List<PhoneDto> phones, string cardNumber, DateTime birthday)
        {
            var copies = phones?.Select(phone => phone == null ? null : new ClientPhone { Value = phone.PhoneValue, IsMain = phone.IsMain }).ToList();
            var stub = new ClientStub(id);
            Changes.Add(user =>
            {
                restaurant.CreateClient(user, id, name, copies, cardNumber, birthday);
                stub.Created = new ClientEntity(restaurant.Client(id));
            });
            return stub;
        }
    }

    internal sealed partial class SubmittedEntities
    {
        public IClient Get(INewClientStub stub)
        {
            if (stub == null)
                throw new ArgumentNullException(nameof(stub));
            return ((ClientStub)stub).Created ?? throw new ArgumentException("The stub is not of a submitted session.", nameof(stub));
        }
    }
}
