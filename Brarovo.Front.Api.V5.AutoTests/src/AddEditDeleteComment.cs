/*
 * Tests adding, changing and deleting comments on order items through IOperationService against a
 * configured environment. Each test stages an order with one guest in an edit session, submits it,
 * adds one product item for that guest, and then calls ChangeOrderItemComment or
 * DeleteOrderItemComment. It then checks either the reloaded order or the exception thrown. SetUp
 * fills the two fields that every test shares. The order must be submitted before items are added,
 * and comment calls take a freshly fetched order. InvalidComments and ValidComments feed the
 * parameterized tests: 255 characters pass and 256 fail, which fixes the length boundary the tests
 * check.
 */
using NUnit.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Framework.Common;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Data.Assortment;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
    [TestFixture]
    public sealed class AddEditDeleteComment : TestFixtureBase
    {
        /// <summary>
        /// Resolved in SetUp and used by every test for all reads and changes.
        /// </summary>
        private IOperationService operationService;
        private ICredentials credentials;

        /// <summary>
        /// Builds the shared service and credentials rather than doing it per test body, so each
        /// test starts from an authenticated state.
        /// </summary>
        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            // Every call below that changes server state (submit, add item, comment, print, serve)
            // takes these credentials.
            credentials = operationService.AuthenticateByPin("777");
        }

        /// <summary>
        /// TestCaseSource binds to InvalidComments by its name string, so renaming that method
        /// breaks the binding only at run time.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("InvalidComments")]
        public void AddOrderProductItemComment_InvalidComment(string comment)
        {
            // The test picks the item id itself so it can check later that the server kept it.
            var orderItemProductId = Guid.NewGuid();
            // SelectMany flattens the tables of every section with that exact name, and a random
            // one is picked so repeated runs spread across tables.
            var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

            // The order and guest exist only in the edit session until SubmitChanges sends them.
            var editSession = operationService.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, newOrder);

            // Get maps the staged order to its submitted counterpart, which carries the server Id
            // and Guests.
            var submittedEntities = operationService.SubmitChanges(credentials, editSession);
            var order = submittedEntities.Get(newOrder);

            // Single throws unless exactly one guest came back, which guards the one-guest setup
            // the item add relies on.
            var orderItemGuest = order.Guests.Single();

            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            // Quantity 1 of the product, assigned to the single guest, with the id chosen above.
            var orderItemProduct = operationService.AddOrderProductItem(
                orderItemProductId, (1), product, order, orderItemGuest, null, credentials);

            // Each invalid comment (256 characters, a single space, empty) must be rejected with
            // this exact exception type.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
            {
                // The order from the submit was taken before the item was added, so a fresh copy
                // is fetched for the comment call.
                operationService.ChangeOrderItemComment(
                    comment, operationService.GetOrderById(order.Id), orderItemProduct, credentials);
            });
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("ValidComments")]
        public void AddOrderProductItemComment(string comment)
        {
            var orderItemProductId = Guid.NewGuid();

            var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, newOrder);

            var submittedEntities = operationService.SubmitChanges(credentials, editSession);
            var order = submittedEntities.Get(newOrder);

            var orderItemGuest = order.Guests.Single();

            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderItemProduct = operationService.AddOrderProductItem(
                orderItemProductId, (1), product, order, orderItemGuest, null, credentials);

            operationService.ChangeOrderItemComment(
                comment, operationService.GetOrderById(order.Id), orderItemProduct, credentials);
            // Reloaded so the assertions read server state after the comment change.
            order = operationService.GetOrderById(order.Id);

            Assert.AreEqual(orderItemProductId, orderItemProduct.Id);
            // The sum must match the expected value for one unit of this product, and the count
            // must stay at one, so the comment neither changes the price nor adds an item.
            Assert.AreEqual((100m), order.FullSum);
            Assert.AreEqual(1, order.Items.Count);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderItemNotTimePayServiceComment()
        {
            var orderItemProductId = Guid.NewGuid();
            var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);
            // The staged guest is kept so that the submitted guest can be taken from
            // submittedEntities rather than from order.Guests.
            var newGuest = editSession.AddOrderGuest(null, newOrder);

            var submittedEntities = operationService.SubmitChanges(credentials, editSession);
            var orderId = submittedEntities.Get(newOrder).Id;

            var addedOrderItemGuest = submittedEntities.Get(newGuest);

            // A different environment product from the other tests, with its own expected sum
            // asserted below.
            var product = operationService.GetProductById(EnvironmentSpecificValues.BilliardsId);

            var orderItemProduct = operationService.AddOrderProductItem(
                orderItemProductId, (1), product, submittedEntities.Get(newOrder), addedOrderItemGuest, null,
                credentials);

            operationService.ChangeOrderItemComment(
                "TestComment", operationService.GetOrderById(orderId), orderItemProduct, credentials);
            var order = operationService.GetOrderById(orderId);

            Assert.AreEqual(orderItemProductId, orderItemProduct.Id);
            // Expected full sum for one unit of this product in this environment.
            Assert.AreEqual((1000m), order.FullSum);
            Assert.AreEqual(1, order.Items.Count);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderProductItemComment_SectionWithoutAllowedComments()
        {
            var orderItemProductId = Guid.NewGuid();
            // Uses a fixed table number instead of a random one. Single throws unless exactly one
            // table has number 102, and the exception asserted below requires that table's section
            // to reject comments.
            var table = operationService.GetTables().Single((t => t.Number == 102));

            var editSession = operationService.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, newOrder);

            var submittedEntities = operationService.SubmitChanges(credentials, editSession);
            var order = submittedEntities.Get(newOrder);

            var orderItemGuest = order.Guests.Single();

            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderItemProduct = operationService.AddOrderProductItem(
                orderItemProductId, (1), product, order, orderItemGuest, null, credentials);

            // The comment must be refused here even though the same kind of call succeeds on
            // tables from the section used elsewhere.
            Assert.Throws<ConstraintViolationException>(() =>
            {
                operationService.ChangeOrderItemComment(
                    "TestComment", operationService.GetOrderById(order.Id), orderItemProduct, credentials);
            });
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderProductItemComment_PrintedProduct()
        {
            // Despite its name, this is the order item's id. It is used when adding the item and
            // again to find it in the reloaded order.
            var productId = Guid.NewGuid();
            var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, newOrder);

            var submittedEntities = operationService.SubmitChanges(credentials, editSession);
            var order = submittedEntities.Get(newOrder);

            var orderItemGuest = order.Guests.Single();

            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
            var orderId = order.Id;
            // A fractional quantity, 2.25, is accepted for this product.
            var orderItemsProduct = operationService.AddOrderProductItem(
                productId, (2.25M), product, order, orderItemGuest, null, credentials);

            // Printing the item is the step that should make later comment changes fail.
            operationService.PrintOrderItems(
                credentials, operationService.GetOrderById(orderId), new List<IOrderRootItem> { orderItemsProduct });
            // Reloaded after printing so the item taken from order.Items reflects its printed
            // state.
            order = operationService.GetOrderById(orderId);

            Assert.Throws<ConstraintViolationException>(() =>
            {
                // The item is looked up by id in the reloaded order and cast to IOrderCookingItem.
                // The cast throws InvalidCastException, not the expected exception, if the item is
                // of another type.
                operationService.ChangeOrderItemComment(
                    "TestComment", order, (IOrderCookingItem)order.Items.Single((p => p.Id == productId)),
                    credentials);
            });
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void EditOrderItemProductComment()
        {
            var orderItemProductId = Guid.NewGuid();
            var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, newOrder);

            var submittedEntities = operationService.SubmitChanges(credentials, editSession);
            var order = submittedEntities.Get(newOrder);

            var orderItemGuest = order.Guests.Single();

            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderId = order.Id;
            var orderItemProduct = operationService.AddOrderProductItem(
                orderItemProductId, (2.25M), product, order, orderItemGuest, null, credentials);

            // First sets a comment and then replaces it on the same item. The test has no
            // assertion, so it passes as long as neither call throws.
            operationService.ChangeOrderItemComment(
                "TestComment", operationService.GetOrderById(orderId), orderItemProduct, credentials);
            operationService.ChangeOrderItemComment(
                "Comment is changed!", operationService.GetOrderById(orderId), orderItemProduct, credentials);            
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderItemProductComment()
        {
            var orderItemProductId = Guid.NewGuid();
            var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, newOrder);

            var submittedEntities = operationService.SubmitChanges(credentials, editSession);
            var order = submittedEntities.Get(newOrder);

            var orderItemGuest = order.Guests.Single();

            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderId = order.Id;
            var orderItemProduct = operationService.AddOrderProductItem(
                orderItemProductId, (2.25M), product, order, orderItemGuest, null, credentials);

            operationService.ChangeOrderItemComment(
                "TestComment", operationService.GetOrderById(orderId), orderItemProduct, credentials);
            // Deletes a comment that was just set on an unprinted item. The test passes if no
            // exception is raised.
            operationService.DeleteOrderItemComment(
                operationService.GetOrderById(orderId), orderItemProduct, credentials);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderItemProductComment_PrintedProduct()
        {
            var orderItemProductId = Guid.NewGuid();
            var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, newOrder);

            var submittedEntities = operationService.SubmitChanges(credentials, editSession);
            var order = submittedEntities.Get(newOrder);

            var orderItemGuest = order.Guests.Single();

            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderId = order.Id;
            var orderItemProduct = operationService.AddOrderProductItem(
                orderItemProductId, (2.25M), product, order, orderItemGuest, null, credentials);

            operationService.ChangeOrderItemComment(
                "TestComment", operationService.GetOrderById(orderId), orderItemProduct, credentials);
            // Comment first, then print, so the delete below targets a comment on an already
            // printed item.
            operationService.PrintOrderItems(
                credentials, operationService.GetOrderById(order.Id),
                new List<IOrderRootItem>() { orderItemProduct });

            // Deleting the comment after printing must be refused.
            Assert.Throws<ConstraintViolationException>(() =>
            {
                operationService.DeleteOrderItemComment(
                    operationService.GetOrderById(order.Id), orderItemProduct, credentials);
            });
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderItemProductComment_ServedProduct()
        {
            var orderItemProductId = Guid.NewGuid();
            var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));

            var editSession = operationService.CreateEditSession();
            var newOrder = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, newOrder);

            var submittedEntities = operationService.SubmitChanges(credentials, editSession);
            var order = submittedEntities.Get(newOrder);

            var orderItemGuest = order.Guests.Single();

            var product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            var orderId = order.Id;
            var orderItemProduct = operationService.AddOrderProductItem(
                orderItemProductId, (2.25M), product, order, orderItemGuest, null, credentials);

            operationService.ChangeOrderItemComment(
                "TestComment", operationService.GetOrderById(orderId), orderItemProduct, credentials);
            operationService.PrintOrderItems(
                credentials, operationService.GetOrderById(order.Id),
                new List<IOrderRootItem>() { orderItemProduct });

            // Serving follows printing, so the item is both printed and served before the delete
            // attempt.
            operationService.ServeOrderCookingItem(
                orderItemProduct, operationService.GetOrderById(order.Id), credentials);

            // Deleting the comment on a served item must be refused as well.
            Assert.Throws<ConstraintViolationException>(() =>
            {
                operationService.DeleteOrderItemComment(
                    operationService.GetOrderById(order.Id), orderItemProduct, credentials);
            });
        }

        /// <summary>
        /// Each value here must make ChangeOrderItemComment throw ArgumentOutOfRangeException.
        /// </summary>
        private static IEnumerable<string> InvalidComments()
        {
            // 256 random Latin-1 characters, one more than the longest valid comment. A new string
            // is generated whenever the source is enumerated.
            yield return Rand.GetRandomStringLatin1(256);
            // A whitespace-only comment is rejected, while "     Comment" in ValidComments shows
            // that surrounding spaces are fine when there is other text.
            yield return " ";
            yield return "";
        }

        /// <summary>
        /// Each value here must be accepted. The cases include a single character, leading or
        /// trailing spaces, and exactly 255 characters, which is the upper bound paired with the
        /// 256-character invalid case.
        /// </summary>
        private static IEnumerable<string> ValidComments()
        {
            yield return ".";
            yield return "TestComment";
            yield return "     Comment";
            yield return "Comment     ";
            yield return Rand.GetRandomStringLatin1(255);
        }
    }      
}
