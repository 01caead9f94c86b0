// Front stand-in: the operation service of API version 5, preliminary orders.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.V5.Data.PreliminaryOrders;
using Brarovo.Front.Model;
using static Brarovo.Front.Service.EditSession;

namespace Brarovo.Front.Service
{
    internal sealed partial class OperationService
    {
        public IPreliminaryOrder CreatePreliminaryOrder(string number, string originName, IReadOnlyList<PreliminaryOrderItemProduct> products)
        {
            var lines = Lines(products);
            return restaurant.Submit(() => new PreliminaryOrderEntity(restaurant, restaurant.CreatePreliminaryOrder(Guid.NewGuid(), number, originName, lines)));
        }

        public void ChangePreliminaryOrder(IPreliminaryOrder preliminaryOrder, string number, string originName, IReadOnlyList<PreliminaryOrderItemProduct> products)
        {
            var id = Id(preliminaryOrder, nameof(preliminaryOrder));
            var lines = Lines(products);
            restaurant.Submit(() => restaurant.ChangePreliminaryOrder(id, number, originName, lines));
        }

        public IPreliminaryOrder GetPreliminaryOrderById(Guid preliminaryOrderId)
        {
            return Read(() => new PreliminaryOrderEntity(restaurant, restaurant.PreliminaryOrder(preliminaryOrderId)));
        }

        public IPreliminaryOrder TryGetPreliminaryOrderById(Guid preliminaryOrderId)
        {
            return Read(() =>
            {
                var order = restaurant.TryGetPreliminaryOrder(preliminaryOrderId);
                return order == null ? null : new PreliminaryOrderEntity(restaurant, order);
            });
        }

        public void DeletePreliminaryOrder(IPreliminaryOrder preliminaryOrder)
        {
            var id = Id(preliminaryOrder, nameof(preliminaryOrder));
            restaurant.Submit(() => restaurant.DeletePreliminaryOrder(id));
        }

        /// <summary>The product lines as the restaurant takes them; null stays null, for the restaurant to refuse.</summary>
        private static List<PreliminaryOrderLine> Lines(IReadOnlyList<PreliminaryOrderItemProduct> products)
        {
            return products?.Select(product => product == null ? null : new PreliminaryOrderLine
            {
                ProductId = OptionalId(product.Dish),
                Amount = product.Amount,
                Modifiers = product.Modifiers?.Select(modifier => modifier == null ? null : new PreliminaryOrderModifierLine
                {
                    ProductId = OptionalId(modifier.Dish),
                    Amount = modifier.Amount,
                    IsChild = modifier.IsChildModifier,
                }).ToList(),
            }).ToList();
        }

        private static Guid? OptionalId(object entity)
        {
            return entity == null ? (Guid?)null : ((Snapshot)entity).Id;
        }
    }

    internal sealed class PreliminaryOrderEntity : Snapshot, IPreliminaryOrder
    {
        public PreliminaryOrderEntity(Restaurant restaurant, PreliminaryOrder order) : base(order.Id)
        {
            Number = order.Number;
            OriginName = order.OriginName;
            Products = order.Items.Select(item => new PreliminaryOrderItemProduct
            {
                Dish = new ProductEntity(restaurant, restaurant.Product(item.ProductId)),
                Amount = item.Amount,
                Modifiers = item.Modifiers.Select(modifier => new PreliminaryOrderItemModifier
                {
                    Dish = new ProductEntity(restaurant, restaurant.Product(modifier.ProductId)),
                    Amount = modifier.Amount,
                    IsChildModifier = item.ChildModifierIds.Contains(modifier.Id),
                }).ToList(),
            }).ToList();
        }

        public string Number { get; }
        public string OriginName { get; }
        public IReadOnlyList<PreliminaryOrderItemProduct> Products { get; }
    }
}
