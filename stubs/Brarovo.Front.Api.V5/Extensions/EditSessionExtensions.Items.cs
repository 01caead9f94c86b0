// Stand-in for the Front's plugin API contract, version 5: shorter forms of edit session calls.
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;

namespace Brarovo.Front.Api.V5.Extensions
{
    public static partial class EditSessionExtensions
    {
        /// <summary>Adds a product of no size; see <see cref="IEditSession.AddOrderProductItem(decimal, IProduct, IOrderStub, IOrderGuestItemStub, IProductSize)"/>.</summary>
        public static INewOrderProductItemStub AddOrderProductItem(this IEditSession editSession, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest)
        {
            return editSession.AddOrderProductItem(amount, product, order, guest, null);
        }
    }
}
