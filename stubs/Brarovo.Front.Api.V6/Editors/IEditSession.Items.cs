// Stand-in for the Front's plugin API contract, versions 6 and 7: an edit session (items with given ids, comments).
using System;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Editors.Stubs;

namespace Brarovo.Front.Api.Editors
{
    public partial interface IEditSession
    {
#if !V7
        /// <summary>Adds a product item with a comment (null for none).</summary>
        INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, IProductSize size, OrderItemCourse course, string comment);
#endif
    }
}
