// Stand-in for the Front's plugin API contract, version 7: the operation service (the section deliveries are served from).
#if V7
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Api
{
    public partial interface IOperationService
    {
        /// <summary>The restaurant section that delivery orders are served from.</summary>
        IRestaurantSection GetDeliverySection();
    }
}
#endif
