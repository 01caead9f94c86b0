// Front stand-in: the operation service of API version 7, the section deliveries are served from.
#if V7
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IRestaurantSection GetDeliverySection()
        {
            return Read(() => new SectionEntity(restaurant, restaurant.DeliverySection));
        }
    }
}
#endif
