/*
 * NUnit tests of changing the cooking course of order items through IOperationService, run against
 * a live environment whose product ids come from EnvironmentSpecificValues. SetUp resolves the
 * service and authenticates once with a fixed PIN, and every test reuses those admin credentials.
 * Each test starts from a fresh order built by CreateOrder with exactly one guest at a randomly
 * chosen table. Items are then added to that order and their course is changed with
 * ChangeOrderCookingItemCourse, which is handed a freshly loaded order on each call.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    [TestFixture]
    public sealed class EditProductCourses : TestFixtureBase
    {
        /// <summary>
        /// Resolved in SetUp and shared by every test and by CreateOrder.
        /// </summary>
        private IOperationService operationService;
        private Data.Security.ICredentials adminCredentials;

        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            // Credentials returned for the fixed PIN, passed to every add, print, change and
            // submit call in this fixture.
            adminCredentials = operationService.AuthenticateByPin("777");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void EditOrderItemProductCourses()
        {
            var serviceId1 = Guid.NewGuid();
            var serviceId2 = Guid.NewGuid();
            var serviceId3 = Guid.NewGuid();
            var serviceId4 = Guid.NewGuid();
            var serviceId5 = Guid.NewGuid();
            var order = CreateOrder();
            var guestItem = order.Guests.Single();
            var product1 = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);
            var product2 = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var product3 = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var product4 = operationService.GetProductById(EnvironmentSpecificValues.SandwichId);
            // Loads the same product as product3, so the order ends up with two separate items of
            // it.
            var product5 = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            // Each add reloads the order by id instead of reusing the object CreateOrder returned.
            var orderProductItem1 = operationService.AddOrderProductItem(serviceId1, 1.25m, product1, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials, Data.Orders.OrderItemCourse.Begin);
            var orderProductItem2 = operationService.AddOrderProductItem(serviceId2, 3.85m, product2, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials, Data.Orders.OrderItemCourse.Begin);
            var orderProductItem3 = operationService.AddOrderProductItem(serviceId3, 26m, product3, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials, Data.Orders.OrderItemCourse.Begin);
            var orderProductItem4 = operationService.AddOrderProductItem(serviceId4, 21.5m, product4, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials, Data.Orders.OrderItemCourse.Begin);
            var orderProductItem5 = operationService.AddOrderProductItem(serviceId5, 1m, product5, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials, Data.Orders.OrderItemCourse.Begin);

            operationService.ChangeOrderCookingItemCourse(Data.Orders.OrderItemCourse.Undefined, orderProductItem1, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.ChangeOrderCookingItemCourse(Data.Orders.OrderItemCourse.Begin, orderProductItem2, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.ChangeOrderCookingItemCourse(Data.Orders.OrderItemCourse.Salad, orderProductItem3, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.ChangeOrderCookingItemCourse(Data.Orders.OrderItemCourse.Middle, orderProductItem4, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.ChangeOrderCookingItemCourse(Data.Orders.OrderItemCourse.Dessert, orderProductItem5, operationService.GetOrderById(order.Id), adminCredentials);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void EditOrderItemNotTimePayServiceCourse()
        {
            var serviceId = Guid.NewGuid();
            var order = CreateOrder();
            var guestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.BilliardsId);

            var orderProductItem = operationService.AddOrderProductItem(serviceId, 1m, product, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials, Data.Orders.OrderItemCourse.Begin);
            operationService.ChangeOrderCookingItemCourse(Data.Orders.OrderItemCourse.Undefined, orderProductItem, operationService.GetOrderById(order.Id), adminCredentials);
            // The order is reloaded and the item is found by the id passed in at creation, which
            // shows the caller-chosen id is kept.
            var orderProductItemChanged = (Data.Orders.IOrderProductItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == serviceId);
            Assert.AreEqual(serviceId, orderProductItemChanged.Id);
            Assert.AreEqual(Data.Orders.OrderItemCourse.Undefined, orderProductItemChanged.Course);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void EditOrderItemProductCourse_PrintedProduct()
        {
            var serviceId1 = Guid.NewGuid();
            var order = CreateOrder();
            var guestItem = order.Guests.Single();
            var product1 = operationService.GetProductById(EnvironmentSpecificValues.BaguetteId);

            var orderProductItem = operationService.AddOrderProductItem(serviceId1, 1.25m, product1, operationService.GetOrderById(order.Id), guestItem, null, adminCredentials, Data.Orders.OrderItemCourse.Begin);
            // Printing the item before the course change sets up the failing case.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] { orderProductItem });

            // Once the item is printed, changing its course must be refused with
            // ConstraintViolationException.
            Assert.Throws<ConstraintViolationException>(() => operationService.ChangeOrderCookingItemCourse(Data.Orders.OrderItemCourse.Salad, orderProductItem, operationService.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void EditOrderItemModifierCourse()
        {
            var productId = Guid.NewGuid();
            var modifierId = Guid.NewGuid();
            var order = CreateOrder();
            var guestItem = order.Guests.Single();
            var product = operationService.GetProductById(EnvironmentSpecificValues.HamburgerId);
            var modifier = operationService.GetProductById(EnvironmentSpecificValues.MayonnaiseId);
            // The product and its modifier are batched in one edit session, so nothing is stored
            // until SubmitChanges runs.
            var session = operationService.CreateEditSession();
            var orderProductChange = session.AddOrderProductItem(productId, 1, product, order, guestItem, null, Data.Orders.OrderItemCourse.Begin, null);
            // The modifier is attached to the pending product change, not to a stored item,
            // because the product does not exist yet.
            session.AddOrderModifierItem(modifierId, 1, modifier, null, order, orderProductChange, null);

            // SubmitChanges returns ISubmittedEntities, which maps each session stub to the entity
            // it became. changes.Get(orderProductChange) uses that map to get the stored product
            // item.
            ISubmittedEntities changes = operationService.SubmitChanges(adminCredentials, session);
            operationService.ChangeOrderCookingItemCourse(Data.Orders.OrderItemCourse.Dessert, changes.Get(orderProductChange), operationService.GetOrderById(order.Id), adminCredentials);
            // Checks that the stored item kept the productId given to the stub.
            Assert.AreEqual(productId, changes.Get(orderProductChange).Id);
            Assert.AreEqual(Data.Orders.OrderItemCourse.Dessert, ((Data.Orders.IOrderProductItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == productId)).Course);
        }

        /// <summary>
        /// Builds and submits an order in its own edit session, then returns the stored order found
        /// through the submitted-entities map.
        /// </summary>
        private Data.Orders.IOrder CreateOrder()
        {
            // Collects the tables of every section with this exact name and picks one at random,
            // so successive runs may use different tables.
            ITable table = Rand.GetRandom(operationService.GetRestaurantSections()
                                                          .Where(section => section.Name == "Бар")
                                                          .SelectMany(section => section.Tables));

            IEditSession session = operationService.CreateEditSession();
            INewOrderStub order = session.CreateOrder(table);
            // Exactly one guest is added, which the tests' order.Guests.Single() calls rely on.
            session.AddOrderGuest(null, order);

            ISubmittedEntities changes = operationService.SubmitChanges(adminCredentials, session);

            // Turns the new-order stub into the order that was actually stored.
            return changes.Get(order);
        }
    }
}
