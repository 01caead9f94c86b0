// Stand-in for the Front's plugin API contract, version 5: the edit session (orders and guests).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Editors
{
    /// <summary>
    /// Records changes and returns stubs for what it creates; nothing is applied until
    /// IOperationService.SubmitChanges, which checks the changes and applies all of them or none.
    /// </summary>
    public partial interface IEditSession
    {
        INewOrderStub CreateOrder(ITable table);

        /// <summary>One order on several tables: a null or repeated table gives ArgumentException on submit,
        /// tables of different sections ConstraintViolationException.</summary>
        INewOrderStub CreateOrder(IReadOnlyList<ITable> tables);

        /// <summary>A null name gets a default one; an empty, blank or too long name
        /// (CommonConstants.MaxGuestNameLength) gives ArgumentOutOfRangeException.</summary>
        INewOrderGuestItemStub AddOrderGuest(string name, IOrderStub orderStub);

        /// <summary>As AddOrderGuest(name, orderStub), with the guest's id chosen by the caller; Guid.Empty gives
        /// ArgumentOutOfRangeException.</summary>
        INewOrderGuestItemStub AddOrderGuest(Guid id, string name, IOrderStub orderStub);

        /// <summary>On submit: a null type gives ArgumentNullException, a deleted one EntityUsingException, a type
        /// whose service type does not suit the order ConstraintViolationException.</summary>
        void SetOrderType(IOrderType orderType, IOrderStub order);
    }
}
