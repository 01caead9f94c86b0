// Front stand-in: the operation service of API version 6 (or 7): modifiers and product groups.
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IProductGroup GetProductGroupById(Guid productGroupId)
        {
            return Read(() => new ProductGroupEntity(restaurant.ProductGroup(productGroupId)));
        }

        public void ChangeOrderModifierItemAmount(int amount, IOrder order, IOrderProductItem orderProductItem, IOrderModifierItem orderModifierItem, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeModifierAmount(user, Id(order, nameof(order)), Id(orderProductItem, nameof(orderProductItem)),
                Id(orderModifierItem, nameof(orderModifierItem)), amount));
        }

        public void DeleteOrderModifierItem(IOrder order, IOrderProductItem orderProductItem, IOrderModifierItem orderModifierItem, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeleteModifier(user, Id(order, nameof(order)), Id(orderProductItem, nameof(orderProductItem)),
                Id(orderModifierItem, nameof(orderModifierItem))));
        }
    }
}
