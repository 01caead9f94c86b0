/*
 * Tests adding, renaming and deleting order guests through the operation service with admin
 * credentials. Each test builds its own order with CreateOrder, which starts with exactly one
 * guest, so expected counts are that one plus whatever the test adds. Guest changes are made on
 * the server, so the tests re-read the order with GetOrderById before later calls and before count
 * checks. Name cases come from the two static sources at the end, which NUnit reaches through
 * TestCaseSource by method name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Front.Api.Data.Organization.Sections;

namespace Brarovo.Front.Api.V6.AutoTests.Operations {
    [TestFixture]
    public sealed class OperationsWithGuests : TestFixtureBase {
        private IOperationService operationService;
        private Brarovo.Front.Api.Data.Security.ICredentials adminCredentials;

        #region SetUp

        /// <summary>
        /// Only the admin account is used; every operation in this fixture runs with its
        /// credentials.
        /// </summary>
        protected override void SetUp() {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            adminCredentials = operationService.AuthenticateByPin("777");
        }

        #endregion

        #region Tests

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderGuest() {
            var order = CreateOrder();
            var guestsCount = order.Guests.Count;

            // A null name is allowed here; the last assertion expects the service to assign a
            // name.
            var orderGuest = operationService.AddOrderGuest(null, order, adminCredentials);
            // Re-read so Guests reflects the added guest; the count was taken before the call, so
            // for example 1 before means 2 expected after.
            order = operationService.GetOrderById(order.Id);
            var actualGuests = order.Guests;

            Assert.IsTrue(actualGuests.Contains(orderGuest));
            Assert.AreEqual(guestsCount + 1, actualGuests.Count);
            Assert.IsNotNull(orderGuest.Name);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("InvalidGuestNames")]
        public void AddOrderGuest_InvalidName(string guestName) {
            // Each name from InvalidGuestNames must be rejected with ArgumentOutOfRangeException.
            var order = CreateOrder();
            Assert.Throws<ArgumentOutOfRangeException>(
                () => operationService.AddOrderGuest(guestName, order, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("ValidGuestNames")]
        public void AddOrderGuestWithName(string guestName) {
            var order = CreateOrder();

            var orderGuest = operationService.AddOrderGuest(guestName, order, adminCredentials);

            // The stored name must match exactly, so leading and trailing spaces in the valid
            // cases are expected to be kept, not trimmed.
            Assert.AreEqual(guestName, orderGuest.Name);
        }

        #region Test per RMS-32639

        [Test]
        [Category("EnvironmentSpecific")]
        [Ignore("Проверяет ошибку RMS-32639, которая ещё не исправлена")]
        public void AddOrderGuests_AmountIsMoreThanMax() {
            // The order starts with one guest and 49 more bring it to 50, after which the next add
            // is expected to throw. Assert.Throws requires exactly the Exception type, not a
            // subclass of it.
            var order = CreateOrder();
            const int guestsToAddAmount = 49;
            for (int i = 0; i < guestsToAddAmount; i++) {
                operationService.AddOrderGuest(null, operationService.GetOrderById(order.Id), adminCredentials);
            }
            Assert.Throws<Exception>(
                () =>
                    operationService.AddOrderGuest(null, operationService.GetOrderById(order.Id), adminCredentials));
        }

        #endregion

        [Test]
        [Category("EnvironmentSpecific")]
        public void RenameOrderGuest() {
            var guestId = Guid.NewGuid();
            var order = CreateOrder();

            // This overload takes the guest id from the caller, so the same id can address the
            // guest in the rename below.
            var orderGuest = operationService.AddOrderGuest(guestId, "Гость 2", order, adminCredentials);
            Assert.AreEqual(guestId, orderGuest.Id);
            Assert.AreEqual("Гость 2", orderGuest.Name);

            // The new name contains a digit, a dot and the № sign, and the value read back must
            // match it exactly.
            operationService.RenameOrderGuest(guestId, "2. Guest №2", operationService.GetOrderById(order.Id),
                adminCredentials);

            Assert.AreEqual("2. Guest №2",
                operationService.GetOrderById(order.Id).Guests.Single(g => g.Id == guestId).Name);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest() {
            var order = CreateOrder();
            var guest = operationService.AddOrderGuest(null, order, adminCredentials);

            // One guest from CreateOrder plus one added makes two; deleting the added one leaves
            // one.
            operationService.DeleteOrderGuest(operationService.GetOrderById(order.Id), guest, adminCredentials);

            Assert.AreEqual(1, operationService.GetOrderById(order.Id).Guests.Count);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest_SingleGuest() {
            var order = CreateOrder();
            // CreateOrder adds exactly one guest, so Single finds it; deleting an order's only
            // guest must fail.
            var guest = order.Guests.Single();

            Assert.Throws<ConstraintViolationException>(
                () => operationService.DeleteOrderGuest(order, guest, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest_GuestWithDished() {
            var order = CreateOrder();
            var guest = operationService.AddOrderGuest(null, order, adminCredentials);
            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            // Adds 1.25 of a product to the new guest; a guest that has an item must not be
            // deletable.
            operationService.AddOrderProductItem(1.25m, product, operationService.GetOrderById(order.Id), guest, null,
                adminCredentials);

            Assert.Throws<ConstraintViolationException>(
                () =>
                    operationService.DeleteOrderGuest(operationService.GetOrderById(order.Id), guest,
                        adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest_GuestFromOtherOrder() {
            // The guest belongs to the second order, so deleting it through the first order must
            // report it as not found.
            var orderFirst = CreateOrder();

            var order = CreateOrder();
            var guest = operationService.AddOrderGuest(null, order, adminCredentials);

            Assert.Throws<EntityNotFoundException>(
                () => operationService.DeleteOrderGuest(orderFirst, guest, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest_LastGuest() {
            var order = CreateOrder();

            // One initial guest, five added in the loop and one more make seven; deleting the last
            // added guest leaves six.
            for (var i = 0; i < 5; i++) {
                operationService.AddOrderGuest(null, operationService.GetOrderById(order.Id), adminCredentials);
            }
            var guestToBeRemained = operationService.AddOrderGuest(null, operationService.GetOrderById(order.Id),
                adminCredentials);

            operationService.DeleteOrderGuest(operationService.GetOrderById(order.Id), guestToBeRemained,
                adminCredentials);

            Assert.AreEqual(6, operationService.GetOrderById(order.Id).Guests.Count);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest_DeleteGuestTwice() {
            var order = CreateOrder();
            var guest = operationService.AddOrderGuest(null, order, adminCredentials);

            operationService.DeleteOrderGuest(operationService.GetOrderById(order.Id), guest, adminCredentials);

            // A second delete of the same guest must report it as not found.
            Assert.Throws<EntityNotFoundException>(() => operationService.DeleteOrderGuest(operationService.GetOrderById(order.Id), guest, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderGuestWithGuid() {
            var order = CreateOrder();
            var guestsCount = order.Guests.Count;

            // Caller-supplied id with a null name: the guest must still appear in the re-read
            // order and receive a generated name.
            var orderGuest = operationService.AddOrderGuest(Guid.NewGuid(), null, order, adminCredentials);
            order = operationService.GetOrderById(order.Id);
            var actualGuests = order.Guests;

            Assert.IsTrue(actualGuests.Contains(orderGuest));
            Assert.AreEqual(guestsCount + 1, actualGuests.Count);
            Assert.IsNotNull(orderGuest.Name);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderGuestWithEmptyGuid(){
            var order = CreateOrder();

            // Guid.Empty is rejected as an id even with a valid name.
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderGuest(Guid.Empty, "name", order, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void RenameOrderGuestWithEmptyGuid() {
            var order = CreateOrder();

            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderGuest(Guid.Empty, "name", order, adminCredentials));
        }

        #endregion

        #region Utility methods
        
        /// <summary>
        /// Picks a random table from sections named Бар, stages an order with one unnamed guest in
        /// an edit session and submits it with admin credentials; Get maps the stub to the created
        /// server order.
        /// </summary>
        private IOrder CreateOrder() {
            var table = Rand.GetRandom(operationService.GetRestaurantSections()
                .Where(section => section.Name == "Бар").SelectMany(section => section.Tables));
            var editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, orderStub);
            return operationService.SubmitChanges(adminCredentials, editSession).Get(orderStub);
        }

        #endregion

        #region Test Cases

        /// <summary>
        /// Yields one name a character over CommonConstants.MaxGuestNameLength, a single space and
        /// an empty string, so blank names count as invalid too.
        /// </summary>
        private static IEnumerable<string> InvalidGuestNames() {
            yield return Rand.GetRandomString(CommonConstants.MaxGuestNameLength + 1);
            yield return " ";
            yield return "";
        }

        /// <summary>
        /// Covers spaces, digits, punctuation, leading and trailing padding, and a name exactly at
        /// MaxGuestNameLength, the bound that the invalid source exceeds by one.
        /// </summary>
        private static IEnumerable<string> ValidGuestNames() {
            yield return "GuestName";
            yield return "Guest Name";
            yield return "1 GuestName";
            yield return "1. GuestName*";
            yield return "   GuestName";
            yield return "GuestName   ";
            yield return Rand.GetRandomStringLatin1(CommonConstants.MaxGuestNameLength);
        }

        #endregion
    }
}
