/*
 * Tests moving an order product item from one order to another through PluginContext.Operations.
 * SetUp signs in two credential sets and submits a first order on a random table from the sections
 * named by the literal. That order has one guest with a sausage item of amount 1.5 and a mashed
 * potatoes item, and the order and sausage item are kept in fields. Each test builds a second
 * order with CreateOrder, then calls MoveOrderItemToAnotherOrder with a null argument, a
 * mismatched guest, a modifier-bearing item or the second credential set. It either asserts the
 * exception type or only expects the call to finish.
 */
namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    #region NameSpace

    using System;
    using System.Linq;

    using Brarovo.Front.Api.Data.Orders;
    using Brarovo.Front.Api.Data.Security;
    using Brarovo.Front.Api.Exceptions;
    using Brarovo.Front.Api.Extensions;
    using Brarovo.Front.Api.V7.AutoTests;

    using NUnit.Framework;
    using Brarovo.Framework.Testing;

    #endregion NameSpace

    [TestFixture]
    public sealed class MoveProducts : TestFixtureBase
    {
        #region Fields

        /// <summary>
        /// Credentials from the first PIN, used to submit every order here except the first order
        /// in the permissions test, and for every move except that test's.
        /// </summary>
        private ICredentials adminCredentials;

        /// <summary>
        /// Credentials from the second PIN; the permissions test expects a move made with them to
        /// throw PermissionDeniedException.
        /// </summary>
        private ICredentials waiterCredentials;

        /// <summary>
        /// The source order from SetUp; two tests replace it, one with a reloaded copy and one with
        /// an order of its own.
        /// </summary>
        private IOrder orderFirst;

        /// <summary>
        /// Destination order, created anew inside each test rather than in SetUp.
        /// </summary>
        private IOrder orderSecond;

        /// <summary>
        /// The submitted sausage item of the first order, as returned by the submit result, not the
        /// session-side object.
        /// </summary>
        private IOrderProductItem orderItemProductFirst;

        #endregion Fields

        #region SetUp

        protected override void SetUp()
        {
            // Both sign-ins run before any order is built, since SubmitChanges needs credentials.
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
            waiterCredentials = PluginContext.Operations.AuthenticateByPin("111");

            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var mashedPotatoes = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);

            // Only sections whose Name equals the literal are kept, and the table is then drawn at
            // random from all their tables.
            var hall = PluginContext.Operations.GetTerminalsGroupRestaurantSections(
                PluginContext.Operations.GetHostTerminalsGroup()).Where(
                section => section.Name == "Бар");
            var table = Rand.GetRandom(hall.SelectMany(section => section.Tables));

            var newSession = PluginContext.Operations.CreateEditSession();
            var newOrder = newSession.CreateOrder(table);

            // A null name is passed, so the guest is created without one; later tests rely on this
            // being the order's only guest.
            var newGuest1 = newSession.AddOrderGuest(null, newOrder);

            // Only this item's reference is kept, because it is the one the move tests relocate;
            // the mashed potatoes item just gives the order a second line.
            var newOrderItem1 = newSession.AddOrderProductItem(1.5m, sausage, newOrder, newGuest1);
            newSession.AddOrderProductItem(1, mashedPotatoes, newOrder, newGuest1);

            // Session objects are mapped to their submitted counterparts via result.Get, which is
            // how the fields obtain stored entities.
            var result = PluginContext.Operations.SubmitChanges(adminCredentials, newSession);
            orderFirst = result.Get(newOrder);
            orderItemProductFirst = result.Get(newOrderItem1);
        }

        #endregion SetUp

        #region MoveProducts

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_ProductIsNull()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            // Each of the four null-argument tests passes exactly one null among the item,
            // destination guest, destination order and credentials, and expects
            // ArgumentNullException.
            Assert.Throws<ArgumentNullException>(
                () => PluginContext.Operations.MoveOrderItemToAnotherOrder(
                    null, orderFirst, destinationGuest, orderSecond, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_DestinationGuestIsNull()
        {
            orderSecond = CreateOrder(adminCredentials);
            Assert.Throws<ArgumentNullException>(
                () => PluginContext.Operations.MoveOrderItemToAnotherOrder(
                    orderItemProductFirst, orderFirst, null, orderSecond, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_OrderIsNull()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            Assert.Throws<ArgumentNullException>(
                () => PluginContext.Operations.MoveOrderItemToAnotherOrder(
                    orderItemProductFirst, orderFirst, destinationGuest, null, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_CredentialsAreNull()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            Assert.Throws<ArgumentNullException>(
                () => PluginContext.Operations.MoveOrderItemToAnotherOrder(
                    orderItemProductFirst, orderFirst, destinationGuest, orderSecond, null));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            // No assertion follows, so the test passes as long as the move does not throw.
            PluginContext.Operations.MoveOrderItemToAnotherOrder(
                orderItemProductFirst, orderFirst, destinationGuest, orderSecond, adminCredentials);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_GuestDoesNotExistInOrder()
        {
            // The guest belongs to the first order while the destination is the second order, so
            // the guest is not found in the target and EntityNotFoundException is expected.
            var destinationGuest = orderFirst.Guests.First();
            orderSecond = CreateOrder(adminCredentials);
            Assert.Throws<EntityNotFoundException>(
                () => PluginContext.Operations.MoveOrderItemToAnotherOrder(
                    orderItemProductFirst, orderFirst, destinationGuest, orderSecond, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_GuestFromOtherOrder()
        {
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            // The mismatch is reversed here: the guest comes from the second order but the first
            // order is passed as the destination.
            Assert.Throws<EntityNotFoundException>(
                () => PluginContext.Operations.MoveOrderItemToAnotherOrder(
                    orderItemProductFirst, orderFirst, destinationGuest, orderFirst, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_ProductWithModifier()
        {
            // Single throws unless the first order has exactly one guest, which SetUp guarantees.
            var destinationGuest = orderFirst.Guests.Single();
            var chicken = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.HamburgerId);
            var mashedPotatoes = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            var mayonnaise = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MayonnaiseId);

            var session = PluginContext.Operations.CreateEditSession();
            var chickenWithModifier = session.AddOrderProductItem(
                Guid.NewGuid(), (decimal)1, chicken, orderFirst, destinationGuest);
            session.AddOrderProductItem(
                Guid.NewGuid(), (decimal)1, mashedPotatoes, orderFirst, destinationGuest);
            // The null argument here is passed in the position before the order; the modifier is
            // attached to the newly added product item.
            session.AddOrderModifierItem(Guid.NewGuid(), 1, mayonnaise, null, orderFirst, chickenWithModifier);
            var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, session);
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest2 = orderSecond.Guests.First();
            // The order is fetched again by Id so the move receives its state after the items
            // added above were submitted.
            orderFirst = PluginContext.Operations.GetOrderById(orderFirst.Id);
            PluginContext.Operations.MoveOrderItemToAnotherOrder(
                submittedEntities.Get(chickenWithModifier), orderFirst, destinationGuest2, orderSecond, adminCredentials);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void MoveProductToAnotherOrder_UserWithoutPermissions()
        {
            // Single throws unless exactly one table has Number 101, so this test depends on that
            // table existing in the environment.
            var table = PluginContext.Operations.GetTables().Single(t => t.Number == 101);
            var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
            var newSession = PluginContext.Operations.CreateEditSession();
            var newOrder = newSession.CreateOrder(table);
            var newGuest = newSession.AddOrderGuest(null, newOrder);
            var itemProduct = newSession.AddOrderProductItem(1.5m, sausage, newOrder, newGuest);
            // The source order is submitted with the waiter credentials, while the destination is
            // created with the admin ones below.
            var result = PluginContext.Operations.SubmitChanges(waiterCredentials, newSession);

            orderFirst = result.Get(newOrder);
            var product = result.Get(itemProduct);
            orderSecond = CreateOrder(adminCredentials);
            var destinationGuest = orderSecond.Guests.First();
            Assert.Throws<PermissionDeniedException>(
                () => PluginContext.Operations.MoveOrderItemToAnotherOrder(
                    product, orderFirst, destinationGuest, orderSecond, waiterCredentials));
        }

        #endregion MoveProducts

        #region Private method

        /// <summary>
        /// Same table choice as SetUp, but with a single unnamed guest and no items; the guest is
        /// what tests reach through Guests.First().
        /// </summary>
        private IOrder CreateOrder(ICredentials credentials)
        {
            var hall = PluginContext.Operations.GetTerminalsGroupRestaurantSections(
                PluginContext.Operations.GetHostTerminalsGroup()).Where(
                section => section.Name == "Бар");
            var table = Rand.GetRandom(hall.SelectMany(section => section.Tables));

            var newSession = PluginContext.Operations.CreateEditSession();
            var newOrder = newSession.CreateOrder(table);
            newSession.AddOrderGuest(null, newOrder);

            // Returns the submitted order rather than the session object, so its Guests list holds
            // stored guests.
            return PluginContext.Operations.SubmitChanges(credentials, newSession).Get(newOrder);
        }

        #endregion Private method
    }
}
