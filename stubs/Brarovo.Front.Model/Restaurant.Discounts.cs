// Front stand-in: discount and increase types, discount cards, the discounts of an order and the sums after them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Model
{
    public sealed partial class Restaurant
    {
        public const int MaxCardNumberLength = 60;
        /// <summary>The largest sum a flexible-sum discount or increase takes.</summary>
        public const decimal MaxDiscountSum = 999999999999999m;

        public List<DiscountType> DiscountTypes { get; } = new List<DiscountType>();

        public DiscountType DiscountType(Guid discountTypeId)
        {
            return DiscountTypes.FirstOrDefault(type => type.Id == discountTypeId) ?? throw new Fault(FaultKind.EntityNotFound, "No such discount type.");
        }

        #region Discount cards

        public DiscountCard DiscountCard(Guid cardId)
        {
            return State.DiscountCards.TryGetValue(cardId, out var card) ? card : throw new Fault(FaultKind.EntityNotFound, "No such discount card.");
        }

        /// <summary>The card whose number is exactly <paramref name="number"/>, or null.</summary>
        public DiscountCard FindDiscountCard(string number)
        {
            if (number == null)
                throw new ArgumentNullException(nameof(number));
            return State.DiscountCards.Values.FirstOrDefault(card => card.Number == number);
        }

        public DiscountCard CreateDiscountCard(string number, string ownerName, Guid? priceCategoryId, Guid? discountTypeId)
        {
            CheckCardNumber(number);
            var card = new DiscountCard { Id = Guid.NewGuid(), Number = number };
            SetDiscountCard(card, ownerName, priceCategoryId, discountTypeId);
            State.DiscountCards.Add(card.Id, card);
            return card;
        }

        /// <summary>Changes a card; a null <paramref name="number"/> keeps the card's number.</summary>
        public DiscountCard UpdateDiscountCard(Guid cardId, string number, string ownerName, Guid? priceCategoryId, Guid? discountTypeId)
        {
            if (number != null)
                CheckCardNumber(number);
            var card = DiscountCard(cardId);
            SetDiscountCard(card, ownerName, priceCategoryId, discountTypeId);
            card.Number = number ?? card.Number;
            return card;
        }

        private static void CheckCardNumber(string number)
        {
            if (number == null)
                throw new ArgumentNullException(nameof(number));
            if (number.Trim().Length == 0 || number.Length > MaxCardNumberLength)
                throw new ArgumentOutOfRangeException(nameof(number), "A card number is 1 to " + MaxCardNumberLength + " characters, not blank.");
        }

        private void SetDiscountCard(DiscountCard card, string ownerName, Guid? priceCategoryId, Guid? discountTypeId)
        {
            if (ownerName == null)
                throw new ArgumentNullException(nameof(ownerName));
            if ((priceCategoryId == null) == (discountTypeId == null))
                throw new InvalidOperationException("A discount card carries either a price category or a discount type.");
            if (priceCategoryId != null && PriceCategories.All(category => category.Id != priceCategoryId))
                throw new Fault(FaultKind.EntityNotFound, "No such price category.");
            if (discountTypeId != null)
            {
                var type = DiscountType(discountTypeId.Value);
                if (type.IsDeleted || !type.IsActive || !type.CanApplyByCard)
                    throw new Fault(FaultKind.EntityUsing, "This discount type is not given by cards.");
            }
            card.OwnerName = ownerName;
            card.PriceCategoryId = priceCategoryId;
            card.DiscountTypeId = discountTypeId;
        }

        #endregion

        #region Discounts of an order

        private static readonly IReadOnlyList<OrderDiscount> NoDiscounts = new OrderDiscount[0];

        public IReadOnlyList<OrderDiscount> Discounts(Order order)
        {
            return State.OrderDiscounts.TryGetValue(order.Id, out var discounts) ? discounts : NoDiscounts;
        }

        /// <summary>Adds a discount of <paramref name="discountTypeId"/>; <paramref name="sum"/> is given for a flexible-sum one.</summary>
        public OrderDiscount AddDiscount(User user, Guid orderId, Guid discountTypeId, decimal? sum = null, Guid? cardId = null)
        {
            user.Demand(Right.EditDiscounts);
            var order = EditableOrder(orderId);
            var type = DiscountType(discountTypeId);
            if (type.IsDeleted)
                throw new Fault(FaultKind.EntityUsing, "The discount type is deleted.");
            if (!type.IsActive)
                throw new Fault(FaultKind.EntityUsing, "The discount type is switched off.");
            Fault.Check(!type.IsFlyer, "A flyer discount comes with its flyer, not by hand.");
            if (type.OnlyDelivery && (order.OrderTypeId == null || OrderType(order.OrderTypeId.Value).ServiceKind == ServiceKind.Common))
                throw new Fault(FaultKind.EntityUsing, "The discount type is for delivery orders only.");
            if (type.OnlyRestaurant && State.Deliveries.ContainsKey(order.Id))
                throw new Fault(FaultKind.EntityUsing, "The discount type is for orders in the restaurant only.");
            if (type.SectionIds.Count > 0 && !type.SectionIds.Contains(Section(order).Id))
                throw new Fault(FaultKind.EntityUsing, "The discount type does not work in the order's section.");
            if ((type.Mode == DiscountMode.FlexibleSum) != (sum != null))
                throw new Fault(FaultKind.EntityUsing, type.Mode == DiscountMode.FlexibleSum ? "A flexible-sum discount needs its sum." : "Only a flexible-sum discount takes a sum.");
            if (sum != null)
                CheckDiscountSum(sum.Value);
            if (!State.OrderDiscounts.TryGetValue(order.Id, out var discounts))
                State.OrderDiscounts[order.Id] = discounts = new List<OrderDiscount>();
            if (discounts.Any(discount => discount.DiscountTypeId == type.Id))
                throw new Fault(FaultKind.EntityUsing, "The order has this discount already.");
            var added = new OrderDiscount { Id = Guid.NewGuid(), DiscountTypeId = type.Id, Sum = sum, CardId = cardId };
            discounts.Add(added);
            return added;
        }

        public static void CheckDiscountSum(decimal sum)
        {
            if (sum <= 0 || sum > MaxDiscountSum)
                throw new ArgumentOutOfRangeException(nameof(sum), "A discount sum is above 0 and at most " + MaxDiscountSum + ".");
        }

        /// <summary>Adds the discount of a card, shown by its number.</summary>
        /// <remarks><paramref name="environment"/>: the suite environment whose view of the cards applies (see CardDiscountTypeId).</remarks>
        public OrderDiscount AddDiscountByCard(User user, Guid orderId, string cardNumber, Guid cardId, decimal? sum = null, SuiteEnvironment environment = SuiteEnvironment.Common)
        {
            if (cardNumber == null)
                throw new ArgumentNullException(nameof(cardNumber));
            var card = DiscountCard(cardId);
            if (card.Number != cardNumber)
                throw new Fault(FaultKind.EntityUsing, "The card number is not the card's.");
            var discountTypeId = CardDiscountTypeId(card, environment);
            if (discountTypeId == null)
                throw new Fault(FaultKind.EntityUsing, "The card carries no discount.");
            return AddDiscount(user, orderId, discountTypeId.Value, sum, card.Id);
        }

        public void DeleteDiscount(User user, Guid orderId, Guid discountId)
        {
            user.Demand(Right.EditDiscounts);
            var order = EditableOrder(orderId);
            var discount = Discounts(order).FirstOrDefault(d => d.Id == discountId) ?? throw new Fault(FaultKind.EntityNotFound, "The order has no such discount.");
            State.OrderDiscounts[order.Id].Remove(discount);
        }

        /// <summary>Chooses the items that a selective discount of the order covers.</summary>
        public void SetSelectiveDiscountItems(User user, Guid orderId, Guid discountTypeId, IEnumerable<Guid> itemIds)
        {
            user.Demand(Right.EditDiscounts);
            var order = EditableOrder(orderId);
            var type = DiscountType(discountTypeId);
            if (!type.IsSelective)
                throw new Fault(FaultKind.EntityUsing, "The discount type is not selective.");
            var discount = Discounts(order).FirstOrDefault(d => d.DiscountTypeId == type.Id) ?? throw new Fault(FaultKind.EntityNotFound, "The order has no such discount.");
            discount.SelectedItemIds = itemIds.Select(id => Item(order, id).Id).Distinct().ToList();
        }

        #endregion

        #region Sums after discounts

        /// <summary>A line of an order's sum: an item's own price x amount, or one of its modifiers.</summary>
        private sealed class Line
        {
            public OrderItem Item;
            public ModifierItem Modifier;
            public decimal Base;
            public decimal Result;
        }

        /// <summary>The sums after discounts: each line's, and the order's (which also holds what no line took).</summary>
        public sealed class Sums
        {
            public readonly Dictionary<Guid, decimal> Lines = new Dictionary<Guid, decimal>();
            public decimal Order;

            /// <summary>The sum after discounts of an item (its own line) or of a modifier.</summary>
            public decimal Of(Guid itemOrModifierId) => Lines.TryGetValue(itemOrModifierId, out var sum) ? sum : 0;
        }

        /// <summary>
        /// Percent discounts and increases take their percent of each line they cover, all from the line's full sum.
        /// Then sum discounts and increases are shared out over the lines they cover in proportion to those lines'
        /// sums; a discount takes at most what the lines have left, an increase with no line to take it adds to the order.
        /// A type with a minimum order sum works only while the order's full sum reaches it.
        /// </summary>
        public Sums ResultSums(Order order)
        {
            var lines = new List<Line>();
            foreach (var item in order.ActiveItems)
            {
                lines.Add(new Line { Item = item, Base = item.Price * item.Amount });
                lines.AddRange(item.Modifiers.Select(modifier => new Line { Item = item, Modifier = modifier, Base = modifier.Price * modifier.Amount * item.Amount }));
            }
            lines.ForEach(line => line.Result = line.Base);
            var fullSum = order.FullSum;
            var applied = Discounts(order).Select(discount => new { discount, type = DiscountType(discount.DiscountTypeId) })
                .Where(d => fullSum >= d.type.MinOrderSum).ToList();
            var orderPart = 0m;

            foreach (var d in applied.Where(d => d.type.Mode == DiscountMode.Percent))
            {
                var sign = d.type.IsIncrease ? 1 : -1;
                foreach (var line in lines.Where(line => Covers(d.type, d.discount, line.Item)))
                    line.Result += sign * line.Base * d.type.Value / 100m;
            }

            foreach (var d in applied.Where(d => d.type.Mode != DiscountMode.Percent))
            {
                var sum = d.type.Mode == DiscountMode.FixedSum ? d.type.Value : d.discount.Sum ?? 0;
                var covered = lines.Where(line => Covers(d.type, d.discount, line.Item)).ToList();
                var coveredSum = covered.Sum(line => line.Result);
                if (!d.type.IsIncrease)
                    sum = -Math.Min(sum, Math.Max(coveredSum, 0));
                if (coveredSum <= 0)
                {
                    if (d.type.IsIncrease)
                        orderPart += sum;
                    continue;
                }
                foreach (var line in covered)
                    line.Result += sum * line.Result / coveredSum;
            }

            var sums = new Sums();
            foreach (var line in lines)
                sums.Lines[line.Modifier?.Id ?? line.Item.Id] = line.Result;
            sums.Order = Math.Max(0, lines.Sum(line => line.Result) + orderPart);
            return sums;
        }

        private static bool Covers(DiscountType type, OrderDiscount discount, OrderItem item)
        {
            return (type.ProductIds.Count == 0 || type.ProductIds.Contains(item.ProductId))
                && (!type.IsSelective || discount.SelectedItemIds.Contains(item.Id));
        }

        #endregion
    }
}
