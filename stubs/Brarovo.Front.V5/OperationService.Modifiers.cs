// Front stand-in: the operation service of API version 5: modifiers, product groups and item comments.
using System;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IProductGroup GetProductGroupById(Guid productGroupId)
        {
            return Read(() => new ProductGroupEntity(restaurant.ProductGroup(productGroupId)));
        }

        public void ChangeOrderModifierItemAmount(int amount, IOrder order, IOrderProductItem productItem, IOrderModifierItem modifierItem, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeModifierAmount(user, Id(order, nameof(order)), Id(productItem, nameof(productItem)),
                Id(modifierItem, nameof(modifierItem)), amount));
        }

        public void DeleteOrderModifierItem(IOrder order, IOrderProductItem productItem, IOrderModifierItem modifierItem, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeleteModifier(user, Id(order, nameof(order)), Id(productItem, nameof(productItem)),
                Id(modifierItem, nameof(modifierItem))));
        }

        public void DeleteOrderModifierItem(IOrder order, IOrderCompoundItemComponent component, IOrderModifierItem modifierItem, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeleteModifier(user, Id(order, nameof(order)), ItemOf(component), Id(modifierItem, nameof(modifierItem))));
        }

        public void ChangeOrderItemComment(string comment, IOrder order, IOrderCookingItem item, ICredentials credentials)
        {
            Change(credentials, user => restaurant.ChangeComment(user, Id(order, nameof(order)), Id(item, nameof(item)), comment));
        }

        public void DeleteOrderItemComment(IOrder order, IOrderCookingItem item, ICredentials credentials)
        {
            Change(credentials, user => restaurant.DeleteComment(user, Id(order, nameof(order)), Id(item, nameof(item))));
        }
    }
}
