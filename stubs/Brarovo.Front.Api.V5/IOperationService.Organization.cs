// Stand-in for the Front's plugin API contract, version 5: the operation service (restaurant sections, order types).
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;

namespace Brarovo.Front.Api.V5
{
    public partial interface IOperationService
    {
        IReadOnlyList<IRestaurantSection> GetRestaurantSections();

        IReadOnlyList<IOrderType> GetOrderTypes();

        /// <summary>Finds deleted order types too.</summary>
        IOrderType GetOrderTypeById(Guid orderTypeId);
    }
}
