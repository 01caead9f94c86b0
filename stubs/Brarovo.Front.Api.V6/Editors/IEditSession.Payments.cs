// Stand-in for the Front's plugin API contract, versions 6 and 7: an edit session (clients, payments and discounts part).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>Adds a payment item to the order; the checks are those of IOperationService.AddPaymentItem.</summary>
        void AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrderStub order);
    }
}
