// Stand-in for the Front's plugin API contract, versions 6 and 7: a price category (a price list an order may be switched to).
namespace Brarovo.Front.Api.Data.Assortment
{
    public interface IPriceCategory
    {
        string Name { get; }
    }
}
