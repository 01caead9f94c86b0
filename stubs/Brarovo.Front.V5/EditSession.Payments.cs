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
    internal sealed partial class EditSession
    {
        public void AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrderStub order)
        {
            var data = Map.PaymentData(additionalData);
            Changes.Add(user => restaurant.AddPayment(user, Id(order, nameof(order)), Guid.NewGuid(), sum, Id(paymentType, nameof(paymentType)), false, data));
        }
    }
}
