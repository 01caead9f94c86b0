// Front stand-in: the restaurant's reference data (menu, sections and tables, order types, price categories).
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Model
{
    public enum ProductKind
    {
        Dish,
        Goods,
        Modifier,
        Service,
        Rate,
        Compound,
    }

    [Serializable]
    public sealed class ProductSize
    {
        public Guid Id;
        public string Name;
        public bool IsDefault;
    }

    [Serializable]
    public sealed class Product
    {
        public Guid Id;
        public string Name;
        public string Number;
        public ProductKind Kind;
        public decimal Price;
        public decimal? TaxPercent;
        public bool IsNotOnSale;
        public bool IsDeleted;
        public bool HasOpenPrice;
        public bool IsForPurchase;
        public bool IsAutoPrinted;
        /// <summary>A service charged by time (amount changes are allowed after printing).</summary>
        public bool IsTimePayService;
        public Guid? GroupId;
        public Guid? ScaleId;
        /// <summary>The modifiers the product takes; null for a product seeded without a scheme, which takes any
        /// modifier product as a simple modifier.</summary>
        public ModifierScheme Modifiers;
        /// <summary>Price per size, where the product has a scale.</summary>
        public Dictionary<Guid, decimal> SizePrices = new Dictionary<Guid, decimal>();
        /// <summary>Price per price category, where it differs from <see cref="Price"/>.</summary>
        public Dictionary<Guid, decimal> CategoryPrices = new Dictionary<Guid, decimal>();
    }

    [Serializable]
    public sealed class ProductGroup
    {
        public Guid Id;
        public string Name;
        public List<Guid> ProductIds = new List<Guid>();
    }

    [Serializable]
    public sealed class ProductScale
    {
        public Guid Id;
        public string Name;
        public List<ProductSize> Sizes = new List<ProductSize>();
    }

    [Serializable]
    public sealed class Section
    {
        public Guid Id;
        public string Name;
        public Guid? DefaultPriceCategoryId;
        /// <summary>Whether items of orders in this section may carry comments.</summary>
        public bool AllowsComments = true;
        public List<Table> Tables = new List<Table>();
    }

    [Serializable]
    public sealed class Table
    {
        public Guid Id;
        public int Number;
        public string Name;
        public Guid SectionId;
    }

    public enum ServiceKind
    {
        Common,
        DeliveryByCourier,
        DeliveryByClient,
        CentralizedDelivery,
        /// <summary>A delivery by courier whose order type does not say so itself.</summary>
        Delivery,
        /// <summary>Served in a dining room without tables: neither a table order nor a delivery.</summary>
        DiningRoom,
    }

    [Serializable]
    public sealed class OrderType
    {
        public Guid Id;
        public string Name;
        public ServiceKind ServiceKind;
        public bool IsDeleted;
        /// <summary>Replaces every non-null tax percent of the order's items (a preferential VAT).</summary>
        public decimal? TaxPercentOverride;
    }

    [Serializable]
    public sealed class PriceCategory
    {
        public Guid Id;
        public string Name;
        public bool CanBeSetManually;
    }
}

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed class RemovalType
    {
        public Guid Id;
        public string Name;
        public bool WriteOff;
        /// <summary>Set by the Front itself (for instance by a discount); a user cannot choose it.</summary>
        public bool IsAutomatic;
    }
}
