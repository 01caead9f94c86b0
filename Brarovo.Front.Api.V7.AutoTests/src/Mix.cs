/*
 * NUnit fixture that runs the cooking-item grouping and ungrouping operations of
 * PluginContext.Operations against a live environment, with each test checking either the
 * exception thrown or the groups left on the order. Each test builds its own order through
 * CreateOrder, which places it on a random table in a named restaurant section with one guest.
 * Most tests then add three one-unit products through GetOrderItemProductsList and pass sublists
 * of them to GroupOrderCookingItems, UngroupOrderCookingItems or PrintOrderItems. Every call uses
 * the credentials stored in adminCredentials, and most calls pass a fresh order from GetOrderById
 * so the operation sees items, guests and groups added by earlier steps.
 */
using NUnit.Framework;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Testing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    [TestFixture]
    public sealed class Mix : TestFixtureBase
    {
        /// <summary>
        /// Credentials shared by every operation in the fixture, including SubmitChanges in
        /// CreateOrder; they are filled in SetUp and must be set before any helper or test body
        /// runs, or the calls receive null credentials.
        /// </summary>
        private ICredentials adminCredentials;

        protected override void SetUp()
        {
            // Authenticates with the pin literal as it stands; the resulting credentials are the
            // only ones the tests pass, apart from the null-credentials cases.
            this.adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts_ProductListIsNull()
        {
            var order = this.CreateOrder();
            // The order is created but holds no items, so only the null item list separates this
            // call from a valid one.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.GroupOrderCookingItems(null, order, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts_OrderIsNull()
        {
            var order = this.CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            // CreateOrder adds exactly one guest, so Guests.Single succeeds; the item is one unit
            // with no parent item (null) and no assigned course.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(1, product, order, orderGuestItem, null, adminCredentials, OrderItemCourse.NotAssigned);
            // Item list and credentials are valid here, so the expected ArgumentNullException can
            // only come from the null order argument.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, null, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts_CredentialsAreNull()
        {
            var order = this.CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(1, product, order, orderGuestItem, null, adminCredentials, OrderItemCourse.NotAssigned);
            // The order is reloaded by id because adding the product changed it; only the
            // credentials are null.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, PluginContext.Operations.GetOrderById(order.Id), null));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts_OrderWithoutProducts()
        {
            var order = this.CreateOrder();
            // An empty list is a non-null argument, so the test expects ArgumentException rather
            // than ArgumentNullException.
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.GroupOrderCookingItems(new List<IOrderCookingItem>(), order, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts_OrderWithSingleProduct()
        {
            var order = this.CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(1, product, order, orderGuestItem, null, adminCredentials, OrderItemCourse.NotAssigned);
            // A one-item list is rejected with ArgumentException, so a group in this test needs at
            // least two different items.
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts_DuplicatedProducts()
        {
            var order = this.CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            // The item holds two units, yet it is still one item; the next call lists that same
            // reference twice.
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(2, product, order, orderGuestItem, null, adminCredentials, OrderItemCourse.NotAssigned);
            // Two entries that are one item count as a duplicate and raise ArgumentException
            // instead of forming a two-item group.
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.GroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct, orderItemProduct }, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts_PrintedProducts()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);
            // Printing all three items first makes them printed items, and the test expects
            // grouping them afterwards to fail.
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), orderItemProductsList);
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.GroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts_BreakingProduct()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);
            // Items 0 and 2 skip item 1, which sits between them in the order they were added;
            // here the test expects ConstraintViolationException, not ArgumentException.
            var orderItemProductsListForGroupping = new List<IOrderCookingItem>() {
                orderItemProductsList.ElementAt(0), orderItemProductsList.ElementAt(2)};
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.GroupOrderCookingItems(orderItemProductsListForGroupping, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts_ProductsAreAlreadyGrouped()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);

            // The two pairs overlap in item 1: the first pair is 0 and 1, the second is 1 and 2.
            var orderItemProductsListFitst = new List<IOrderCookingItem> {
                orderItemProductsList.ElementAt(0), orderItemProductsList.ElementAt(1)};

            var orderItemProductsListSecond = new List<IOrderCookingItem>() {
                orderItemProductsList.ElementAt(1), orderItemProductsList.ElementAt(2)};

            // This grouping succeeds and puts item 1 into a group before the second call runs.
            PluginContext.Operations.GroupOrderCookingItems(orderItemProductsListFitst, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // Grouping item 1 again together with item 2 is expected to raise
            // ConstraintViolationException because item 1 already belongs to a group.
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.GroupOrderCookingItems(orderItemProductsListSecond, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts_DifferentGuests()
        {
            var order = this.CreateOrder();
            var orderGuestFirst = order.Guests.Single();
            // A second, named guest is added so the two products below can belong to different
            // guests.
            var orderGuestSecond = PluginContext.Operations.AddOrderGuest("Guest", order, adminCredentials);

            var productFirst = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var productSecond = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);

            // The order is reloaded after adding the guest, so this add sees both guests.
            var productItemFirst = PluginContext.Operations.AddOrderProductItem(1, productFirst, PluginContext.Operations.GetOrderById(order.Id), orderGuestFirst, null, adminCredentials, OrderItemCourse.NotAssigned);

            var productItemSecond = PluginContext.Operations.AddOrderProductItem(1, productSecond, PluginContext.Operations.GetOrderById(order.Id), orderGuestSecond, null, adminCredentials, OrderItemCourse.NotAssigned);
            var orderItemProductsList = new List<IOrderCookingItem> { productItemFirst, productItemSecond };
            // One item per guest: the test expects ArgumentException when the grouped items belong
            // to different guests.
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.GroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void GroupProducts()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);
            // Groups all three items of the single guest in the order they were added.
            PluginContext.Operations.GroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Single checks that exactly one group exists on the reloaded order.
            var actualOrderItemProductsList = PluginContext.Operations
                .GetOrderItemProductGroups(PluginContext.Operations.GetOrderById(order.Id))
                .Single();
            // NUnit compares the two collections element by element in order, so the stored group
            // must list items 0, 1, 2 in the same sequence as the grouped list.
            Assert.AreEqual(orderItemProductsList, actualOrderItemProductsList);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_ProductListIsNull()
        {
            var order = this.CreateOrder();
            // Mirrors the grouping null-list case, with a valid order and no items on it.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.UngroupOrderCookingItems(null, order, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_OrderIsNull()
        {
            var order = this.CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(1, product, order, orderGuestItem, null, adminCredentials, OrderItemCourse.NotAssigned);
            // The one-item list is valid as an argument; only the order is null.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, null, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_CredentialsAreNull()
        {
            var order = this.CreateOrder();
            var orderGuestItem = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderItemProduct = PluginContext.Operations.AddOrderProductItem(1, product, order, orderGuestItem, null, adminCredentials, OrderItemCourse.NotAssigned);
            // The order is reloaded after the add; only the credentials are null.
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProduct }, PluginContext.Operations.GetOrderById(order.Id), null));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_WithoutProducts()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);
            PluginContext.Operations.GroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // All three items are grouped first, so the empty list is the only reason for the
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.UngroupOrderCookingItems(new List<IOrderCookingItem>(), PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_SingleProduct()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);
            PluginContext.Operations.GroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // Ungrouping just one item of the three-item group is expected to raise
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProductsList.First() }, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_DuplicatedProducts()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);
            PluginContext.Operations.GroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // The same first item listed twice counts as a duplicate and is rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.UngroupOrderCookingItems(new List<IOrderCookingItem> { orderItemProductsList.First(), orderItemProductsList.First() }, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_PrintedProducts()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);
            PluginContext.Operations.GroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // Printing after grouping, so the items are both grouped and printed when ungrouping
            // is attempted.
            PluginContext.Operations.PrintOrderItems(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), orderItemProductsList);
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.UngroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_BreakingProduct()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);
            PluginContext.Operations.GroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Items 0 and 2 from a grouped 0, 1, 2 leave out the middle one; unlike the grouping
            // case, ungrouping is expected to raise ArgumentException here.
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.UngroupOrderCookingItems(new List<IOrderCookingItem>() {
                orderItemProductsList.ElementAt(0), orderItemProductsList.ElementAt(2)}, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_ProductsGroupWithUngrouppedProduct()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);

            var orderItemProductsListFitst = new List<IOrderCookingItem> {
                orderItemProductsList.ElementAt(0), orderItemProductsList.ElementAt(1)};

            var orderItemProductsListSecond = new List<IOrderCookingItem>() {
                orderItemProductsList.ElementAt(1), orderItemProductsList.ElementAt(2)};

            // Only items 0 and 1 are grouped, so the second list mixes grouped item 1 with
            // ungrouped item 2, and ungrouping it is expected to raise ArgumentException.
            PluginContext.Operations.GroupOrderCookingItems(orderItemProductsListFitst, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.UngroupOrderCookingItems(orderItemProductsListSecond, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts_UngroupTwice()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);
            PluginContext.Operations.GroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // The first ungrouping succeeds and leaves none of the three items in a group.
            PluginContext.Operations.UngroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            // Ungrouping the same items again finds them ungrouped and is expected to raise
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => PluginContext.Operations.UngroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void UngroupProducts()
        {
            var order = this.CreateOrder();
            var orderItemProductsList = this.GetOrderItemProductsList(order);
            PluginContext.Operations.GroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.UngroupOrderCookingItems(orderItemProductsList, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // After a full ungroup the reloaded order must report no groups at all.
            Assert.IsEmpty(PluginContext.Operations.GetOrderItemProductGroups(PluginContext.Operations.GetOrderById(order.Id)));
        }

        /// <summary>
        /// Builds one order per test, so tests never share items or groups.
        /// </summary>
        private IOrder CreateOrder()
        {
            // Picks a random table among all tables of the host terminal group's sections whose
            // name equals the literal, so each run may use a different table in that section.
            var table = Rand.GetRandom(
               PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup())
               .Where(section => section.Name == "Бар")
               .SelectMany(section => section.Tables));

            // The order and its guest are collected in the edit session and sent together by
            // SubmitChanges.
            var editSession = PluginContext.Operations.CreateEditSession();
            var order = editSession.CreateOrder(table);
            // The string cast picks the overload that takes a name; this unnamed guest is the one
            // that Guests.Single returns in the tests.
            editSession.AddOrderGuest((string)null, order);
            // Get maps the order created in the session to the order returned by the submit, which
            // is the order the tests then use.
            return PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(order);
        }

        /// <summary>
        /// Adds three one-unit products to the order's single guest and returns the created items
        /// in the order they were added; tests rely on indexes 0, 1 and 2 keeping that order.
        /// </summary>
        private List<IOrderCookingItem> GetOrderItemProductsList(IOrder order)
        {
            var orderGuestFirst = order.Guests.Single();
            var productFirst = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var productSecond = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.PizzaMargheritaId);
            var productThird = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            // The first add uses the order as passed in; the next two reload it by id so each add
            // sees the item added before it.
            var productItemFirst = PluginContext.Operations.AddOrderProductItem(1, productFirst, order, orderGuestFirst, null, adminCredentials, OrderItemCourse.NotAssigned);
            var productItemSecond = PluginContext.Operations.AddOrderProductItem(1, productSecond, PluginContext.Operations.GetOrderById(order.Id), orderGuestFirst, null, adminCredentials, OrderItemCourse.NotAssigned);
            var productItemThird = PluginContext.Operations.AddOrderProductItem(1, productThird, PluginContext.Operations.GetOrderById(order.Id), orderGuestFirst, null, adminCredentials, OrderItemCourse.NotAssigned);

            // Only the items are returned, not the updated order, so callers reload the order by
            // id before grouping, printing or ungrouping.
            return new List<IOrderCookingItem> { productItemFirst, productItemSecond, productItemThird };
        }
    }
}
