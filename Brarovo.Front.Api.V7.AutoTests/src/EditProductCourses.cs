/*
 * NUnit tests that change the serving course of cooking items in an order through the plugin
 * operations API, using environment-specific product ids. Each test builds a fresh order with one
 * guest via CreateOrder, adds items with the admin credentials from SetUp, and then calls
 * ChangeOrderCookingItemCourse. The order is read again with GetOrderById before every operation,
 * so each call works on its current state. Some tests re-read the order to check the stored
 * course, and one expects the change to be rejected once the item is printed.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    [TestFixture]
    public sealed class EditProductCourses : TestFixtureBase
    {
        /// <summary>
        /// Filled in SetUp; every add, print, submit and course change in the tests passes it as
        /// the acting user.
        /// </summary>
        private Api.Data.Security.ICredentials adminCredentials;

        protected override void SetUp()
        {
            // PIN authentication yields the credentials object reused by all operations in the
            // test.
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
        }

        [Test, Category("EnvironmentSpecific")]
        public void EditOrderItemProductCourses()
        {
            // Fresh ids per run keep the added items distinct from any left by earlier runs.
            var orderProduct1Id = Guid.NewGuid();
            var orderProduct2Id = Guid.NewGuid();
            var orderProduct3Id = Guid.NewGuid();
            var orderProduct4Id = Guid.NewGuid();
            var orderProduct5Id = Guid.NewGuid();

            var order = CreateOrder();

            var guest = order.Guests.Single();

            var baguetteProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            var mashedPotatoesProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var sausageProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var hacBurgerProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
            var hacSausageProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);


            // Each add passes a freshly read order rather than the stale one returned by
            // CreateOrder, so it reflects the items added just before.
            var orderItemProduct1 = PluginContext.Operations.AddOrderProductItem(orderProduct1Id, 1.25M, baguetteProduct, PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials);
            var orderItemProduct2 = PluginContext.Operations.AddOrderProductItem(orderProduct2Id, 3.85M, mashedPotatoesProduct, PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials);
            var orderItemProduct3 = PluginContext.Operations.AddOrderProductItem(orderProduct3Id, 26M, sausageProduct, PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials);
            var orderItemProduct4 = PluginContext.Operations.AddOrderProductItem(orderProduct4Id, 21.5M, hacBurgerProduct, PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials);
            var orderItemProduct5 = PluginContext.Operations.AddOrderProductItem(orderProduct5Id, 1M, hacSausageProduct, PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials);

            // Each item gets a different course, from Vip through Fourth. This test has no
            // assertions and passes only if none of the five calls throws.
            PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.Vip, orderItemProduct1, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.First, orderItemProduct2, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.Second, orderItemProduct3, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.Third, orderItemProduct4, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.Fourth, orderItemProduct5, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
        }

        [Test, Category("EnvironmentSpecific")]
        public void EditOrderItemNotTimePayServiceCourse()
        {
            var serviceId = Guid.NewGuid();

            var order = CreateOrder();

            var guest = order.Guests.Single();

            // A service product rather than a dish, to check that a course can still be set on it.
            var billiardsService = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BilliardsId);

            var orderItemService = PluginContext.Operations.AddOrderProductItem(serviceId, 1M, billiardsService, PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials);

            PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.Vip, orderItemService, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Single throws unless exactly one item with serviceId exists, so this also checks the
            // item was stored under the id supplied at creation.
            orderItemService = (IOrderProductItem) PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == serviceId);

            Assert.AreEqual(serviceId, orderItemService.Id);
            Assert.AreEqual(OrderItemCourse.Vip, orderItemService.Course);
        }

        [Test, Category("EnvironmentSpecific")]
        public void EditOrderItemProductCourse_PrintedProduct()
        {
            var orderProductId = Guid.NewGuid();

            var order = CreateOrder();
            var guest = order.Guests.Single();
            var baguetteProduct = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(orderProductId, 1.25M, baguetteProduct, PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials);
            // Printing the item first is the precondition this test depends on.
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), new[] {orderItemProduct});

            // After printing, a course change must fail with ConstraintViolationException; any
            // other outcome, including success, fails the test.
            Assert.Throws<ConstraintViolationException>(() =>
                PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.Second, orderItemProduct, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test, Category("EnvironmentSpecific")]
        public void EditOrderItemModifierCourse()
        {
            var productId = Guid.NewGuid();
            var modifierId = Guid.NewGuid();

            var order = CreateOrder();
            var guest = order.Guests.Single();
            var productItem = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.HamburgerId);
            var modifierItem = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

            // An edit session collects the product and its modifier so both reach the server in a
            // single SubmitChanges.
            var editSession = PluginContext.Operations.CreateEditSession();

            // The returned stub is only a placeholder; it becomes a real item after submit,
            // through submitEntities.Get.
            var newOrderProductItemStub = editSession.AddOrderProductItem(productId, 1M, productItem, order, guest);
            // The modifier is linked to the product stub, not to an already saved item, which is
            // why both must be in the same session.
            editSession.AddOrderModifierItem(modifierId, 1, modifierItem, null, order, newOrderProductItemStub);

            var submitEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            // The submitted item is cast to IOrderCookingItem because ChangeOrderCookingItemCourse
            // takes cooking items.
            PluginContext.Operations.ChangeOrderCookingItemCourse(OrderItemCourse.Fourth, (IOrderCookingItem)submitEntities.Get(newOrderProductItemStub), PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(productId, submitEntities.Get(newOrderProductItemStub).Id);

            // The course is checked on a re-read order, not on the submit result, so it shows what
            // the server stored.
            var submittedOrderProductItem = (IOrderProductItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == productId);

            Assert.AreEqual(OrderItemCourse.Fourth, ((IOrderCookingItem)submittedOrderProductItem).Course);
        }

        private IOrder CreateOrder()
        {
            // Tables are pooled from every restaurant section named "Бар" in the host terminal
            // group, and one is picked at random.
            var table = Rand.GetRandom(PluginContext.Operations
                .GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup())
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));

            var editSession = PluginContext.Operations.CreateEditSession();

            var newOrder = editSession.CreateOrder(table);
            // Exactly one guest is added; the tests rely on this when they call
            // order.Guests.Single().
            editSession.AddOrderGuest(null, newOrder);

            // Get maps the session's order stub to the order the server created.
            return PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(newOrder);
        }
    }
}
