// Stand-in for the Front's plugin API contract, versions 6 and 7: an edit session (modifiers with ids given by the plugin).
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
        /// <summary>Adds a modifier under the id the plugin chose (an empty id is refused with ArgumentOutOfRangeException
        /// on submit). A group modifier names its group; a simple modifier passes null. The suites pass null for
        /// <paramref name="comment"/>.</summary>
        INewOrderModifierItemStub AddOrderModifierItem(Guid id, int amount, IProduct product, IProductGroup productGroup, IOrderStub order, IOrderProductItemStub orderProductItem, string comment = null);
    }
}
