// Front stand-in: the edit session of API version 6 (or 7): modifiers under ids the plugin chose, and the checks
// that run once every change of a submit is applied.
using System;
using System.Collections.Generic;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        /// <summary>Run by SubmitChanges after all changes: what holds only for the whole submit.</summary>
        public List<Action> Checks { get; } = new List<Action>();

        public INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub orderProductItem, string comment)
        {
            var stub = AddModifier(id, amount, product, productGroup, order, orderProductItem);
            Changes.Add(user => restaurant.Item(restaurant.Order(Id(order, nameof(order))), Id(orderProductItem, nameof(orderProductItem))).Modifiers
                .Find(modifier => modifier.Id == id).Comment = comment);
            return stub;
        }

        /// <summary>A new item must carry its mandatory modifiers once the submit is applied.</summary>
        private void RequireModifiers(object order, Guid itemId)
        {
            Checks.Add(() => restaurant.CheckRequiredModifiers(Id(order, nameof(order)), itemId));
        }
    }
}
