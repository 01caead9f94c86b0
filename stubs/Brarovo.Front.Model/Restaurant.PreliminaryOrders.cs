// Front stand-in: preliminary orders (products with their modifiers ordered ahead, under a number and the name of
// where they come from), with the checks the Front makes on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    [Serializable]
    public sealed class PreliminaryOrder
    {
        public Guid Id;
        public string Number;
        public string OriginName;
        public DateTime CreateTime;
        public DateTime? ChangeTime;
        public List<PreliminaryOrderItem> Items = new List<PreliminaryOrderItem>();

        public decimal Sum => Items.Sum(item => item.Cost);
    }

    [Serializable]
    public sealed class PreliminaryOrderItem
    {
        public Guid Id;
        public Guid ProductId;
        public decimal Amount;
        public decimal Price;
        public decimal? TaxPercent;
        public List<ModifierItem> Modifiers = new List<ModifierItem>();
        /// <summary>The modifiers chosen from a group modifier (child modifiers), as opposed to modifiers of their own.</summary>
        public List<Guid> ChildModifierIds = new List<Guid>();

        public decimal Cost => Price * Amount + Modifiers.Sum(modifier => modifier.Price * modifier.Amount);
    }

    /// <summary>A product line of a preliminary order as a caller describes it.</summary>
    public sealed class PreliminaryOrderLine
    {
        public Guid? ProductId;
        public decimal Amount;
        /// <summary>Null for none.</summary>
        public IList<PreliminaryOrderModifierLine> Modifiers;
    }

    public sealed class PreliminaryOrderModifierLine
    {
        public Guid? ProductId;
        public decimal Amount;
        public bool IsChild;
    }

    public sealed partial class Restaurant
    {
        public const int MaxPreliminaryOrderNumberLength = 50;
        public const int MaxPreliminaryOrderOriginNameLength = 20;

        public PreliminaryOrder PreliminaryOrder(Guid preliminaryOrderId)
        {
            return TryGetPreliminaryOrder(preliminaryOrderId) ?? throw new Fault(FaultKind.EntityNotFound, "No such preliminary order.");
        }

        public PreliminaryOrder TryGetPreliminaryOrder(Guid preliminaryOrderId)
        {
            return State.PreliminaryOrders.TryGetValue(preliminaryOrderId, out var order) ? order : null;
        }

        public PreliminaryOrder CreatePreliminaryOrder(Guid preliminaryOrderId, string number, string originName, IList<PreliminaryOrderLine> lines)
        {
            CheckId(preliminaryOrderId, nameof(preliminaryOrderId));
            var items = PreliminaryOrderItems(number, originName, lines);
            Fault.Check(!State.PreliminaryOrders.ContainsKey(preliminaryOrderId), "A preliminary order with this id exists.");
            var order = new PreliminaryOrder
            {
                Id = preliminaryOrderId,
                Number = number,
                OriginName = originName,
                CreateTime = DateTime.Now,
                Items = items,
            };
            State.PreliminaryOrders.Add(order.Id, order);
            return order;
        }

        /// <summary>Sets the number, the name and the lines, which replace the old ones whole.</summary>
        public PreliminaryOrder ChangePreliminaryOrder(Guid preliminaryOrderId, string number, string originName, IList<PreliminaryOrderLine> lines)
        {
            var items = PreliminaryOrderItems(number, originName, lines);
            var order = PreliminaryOrder(preliminaryOrderId);
            order.Number = number;
            order.OriginName = originName;
            order.Items = items;
            order.ChangeTime = DateTime.Now;
            return order;
        }

        public void DeletePreliminaryOrder(Guid preliminaryOrderId)
        {
            State.PreliminaryOrders.Remove(PreliminaryOrder(preliminaryOrderId).Id);
        }

        /// <summary>Checks a preliminary order's number (0 to 50 characters, or null) and name (1 to 20 characters, not
        /// blank, or null), and makes its items from the lines: each an orderable product in a valid amount, with
        /// modifier products in whole amounts, priced from the menu.</summary>
        private List<PreliminaryOrderItem> PreliminaryOrderItems(string number, string originName, IList<PreliminaryOrderLine> lines)
        {
            if (lines == null)
                throw new ArgumentNullException(nameof(lines));
            Fault.Check(number == null || number.Length <= MaxPreliminaryOrderNumberLength,
                "A preliminary order number is at most " + MaxPreliminaryOrderNumberLength + " characters.");
            Fault.Check(originName == null || originName.Trim().Length > 0 && originName.Length <= MaxPreliminaryOrderOriginNameLength,
                "A preliminary order name is 1 to " + MaxPreliminaryOrderOriginNameLength + " characters, not blank.");
            return lines.Select(PreliminaryOrderItem).ToList();
        }

        private PreliminaryOrderItem PreliminaryOrderItem(PreliminaryOrderLine line)
        {
            if (line?.ProductId == null)
                throw new ArgumentException("Every line of a preliminary order names its product.", "products");
            var product = OrderableProduct(line.ProductId.Value);
            CheckAmount(line.Amount);
            var item = new PreliminaryOrderItem
            {
                Id = Guid.NewGuid(),
                ProductId = product.Id,
                Amount = line.Amount,
                Price = product.Price,
                TaxPercent = product.TaxPercent,
            };
            foreach (var modifierLine in line.Modifiers ?? new PreliminaryOrderModifierLine[0])
            {
                if (modifierLine?.ProductId == null)
                    throw new ArgumentException("Every modifier of a preliminary order names its product.", "products");
                Fault.Check(modifierLine.Amount == decimal.Truncate(modifierLine.Amount) && Math.Abs(modifierLine.Amount) <= int.MaxValue,
                    "A modifier is taken a whole number of times: " + modifierLine.Amount);
                var amount = (int)modifierLine.Amount;
                var modifierProduct = ModifierProduct(modifierLine.ProductId.Value, amount);
                var modifier = new ModifierItem
                {
                    Id = Guid.NewGuid(),
                    ProductId = modifierProduct.Id,
                    GroupId = modifierLine.IsChild ? modifierProduct.GroupId : null,
                    Amount = amount,
                    Price = modifierProduct.Price,
                    TaxPercent = modifierProduct.TaxPercent,
                };
                item.Modifiers.Add(modifier);
                if (modifierLine.IsChild)
                    item.ChildModifierIds.Add(modifier.Id);
            }
            return item;
        }
    }
}
