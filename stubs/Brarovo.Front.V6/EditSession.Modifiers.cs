// Front stand-in: the edit session of API version 6 (or 7): modifiers under ids the plugin chose.
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Service
{
    internal sealed partial class EditSession
    {
        public INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub orderProductItem, string comment)
        {
            return AddModifier(id, amount, product, productGroup, order, orderProductItem);
        }
    }
}
