// Stand-in for the Front's plugin API contract, version 5: the operation service (preliminary orders).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.PreliminaryOrders;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        /// <summary>Null products give ArgumentNullException; a number over 50 characters, a blank name or one over
        /// 20 characters, or a product line that could not be ordered gives ConstraintViolationException. Numbers
        /// need not be unique.</summary>
        IPreliminaryOrder CreatePreliminaryOrder(string number, string originName, IReadOnlyList<PreliminaryOrderItemProduct> products);

        /// <summary>Sets the number, name and product lines (replacing the old ones), with the checks of creation.</summary>
        void ChangePreliminaryOrder(IPreliminaryOrder preliminaryOrder, string number, string originName, IReadOnlyList<PreliminaryOrderItemProduct> products);

        /// <summary>An unknown id gives EntityNotFoundException.</summary>
        IPreliminaryOrder GetPreliminaryOrderById(Guid preliminaryOrderId);

        /// <summary>The preliminary order, or null.</summary>
        IPreliminaryOrder TryGetPreliminaryOrderById(Guid preliminaryOrderId);

        void DeletePreliminaryOrder(IPreliminaryOrder preliminaryOrder);
    }
}
