// Front stand-in: which products an order (or a preliminary order) takes, as items and as modifiers.
using System;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        /// <summary>A product that can be ordered as an item of its own: not deleted, on sale, neither a rate nor a
        /// modifier.</summary>
        public Product OrderableProduct(Guid productId)
        {
            var product = Product(productId);
            if (product.IsDeleted)
                throw new Fault(FaultKind.CannotAddInactiveProduct, "The product is deleted.");
            Fault.Check(!product.IsNotOnSale, "The product is not on sale.");
            Fault.Check(product.Kind != ProductKind.Rate && product.Kind != ProductKind.Modifier, "This product cannot be ordered on its own.");
            return product;
        }

        /// <summary>A modifier product, taken <paramref name="amount"/> times (not negative).</summary>
        public Product ModifierProduct(Guid productId, int amount)
        {
            var product = Product(productId);
            Fault.Check(product.Kind == ProductKind.Modifier, "The product is not a modifier.");
            Fault.Check(amount >= 0, "Wrong modifier amount.");
            return product;
        }
    }
}
