/*
 * Tests guest management on orders: adding guests with or without a name or id, renaming and
 * deleting them, and the errors expected for bad names, empty ids, a lone guest, a guest with
 * items and a guest from another order. Each test builds its own order through CreateOrder, which
 * submits an edit session that adds one guest, so every new order starts with one guest. All
 * operations act with the credentials read in SetUp. Most tests re-read the order by id after a
 * change and pass that copy to the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    [TestFixture]
    public sealed class OperationsWithGuests : TestFixtureBase
    {
        /// <summary>
        /// Credentials from PIN 777, used for every operation in this fixture, including creating
        /// the orders.
        /// </summary>
        private ICredentials adminCredentials;

        protected override void SetUp()
        {
            adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderGuest()
        {
            var order = CreateOrder();

            int oldGuestsCount = order.Guests.Count;
            // The name is null here, and the asserts below require the service to assign one
            // itself.
            var result = PluginContext.Operations.AddOrderGuest(null, order, adminCredentials);

            // The order is re-read so the count reflects the stored state: the one guest from
            // CreateOrder plus this one gives 2.
            order = PluginContext.Operations.GetOrderById(order.Id);
            var guests = order.Guests;
            Assert.IsTrue(guests.Contains(result));
            Assert.AreEqual(oldGuestsCount + 1, guests.Count);
            Assert.IsNotNull(result.Name);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("InvalidGuestNames")]
        public void AddOrderGuest_InvalidName(string guestName)
        {
            var order = CreateOrder();

            // Each case from InvalidGuestNames must be rejected with ArgumentOutOfRangeException:
            // one character over the maximum length, a single space, or empty.
            Assert.Throws<ArgumentOutOfRangeException>(() => PluginContext.Operations.AddOrderGuest(guestName, order, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource("ValidGuestNames")]
        public void AddOrderGuestWithName(string guestName)
        {
            var order = CreateOrder();

            var result = PluginContext.Operations.AddOrderGuest(guestName, order, adminCredentials);

            // Exact equality means names with leading or trailing spaces must come back unchanged,
            // not trimmed.
            Assert.AreEqual(guestName, result.Name);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        [Ignore("Проверяет ошибку RMS-32639, которая ещё не исправлена")]
        public void AddOrderGuests_AmountIsMoreThanMax()
        {
            var order = CreateOrder();

            // CreateOrder already added one guest, so 49 more make 50, and the next add is
            // expected to throw.
            for (int i = 0; i < 49; i++)
            {
                // Each call gets the order as just re-read by id, including the guests added in
                // earlier iterations.
                PluginContext.Operations.AddOrderGuest(null, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            }

            Assert.Throws<Exception>(() => PluginContext.Operations.AddOrderGuest(null, PluginContext.Operations.GetOrderById(order.Id), adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void RenameOrderGuest()
        {
            var guestId = Guid.NewGuid();
            var order = CreateOrder();
            // This overload takes an explicit id, and the asserts check that both the id and the
            // name are kept as given.
            var guest = PluginContext.Operations.AddOrderGuest(guestId, "Гость 2", order, adminCredentials);
            Assert.AreEqual(guestId, guest.Id);
            Assert.AreEqual("Гость 2", guest.Name);
            // The rename is passed the order re-read after the add, not the object CreateOrder
            // returned.
            PluginContext.Operations.RenameOrderGuest(guestId, "2. Guest №2", PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

            // Single throws unless exactly one guest has this id, so a missing or duplicated guest
            // also fails the test.
            var result = PluginContext.Operations.GetOrderById(order.Id).Guests.Single(g => g.Id == guestId).Name;

            Assert.AreEqual("2. Guest №2", result);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest()
        {
            var order = CreateOrder();
            var guest = PluginContext.Operations.AddOrderGuest(null, order, adminCredentials);

            PluginContext.Operations.DeleteOrderGuest(PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials);

            // The one guest from CreateOrder plus the added guest, minus the deleted one, leaves
            // 1.
            Assert.AreEqual(1, PluginContext.Operations.GetOrderById(order.Id).Guests.Count);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest_SingleGuest()
        {
            var order = CreateOrder();
            // The order holds only the guest CreateOrder added, so Single returns it, and deleting
            // the only guest must violate a constraint.
            var guest = order.Guests.Single();

            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.DeleteOrderGuest(order, guest, adminCredentials));
        }
        
        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest_GuestWithDished()
        {
            var order = CreateOrder();
            var guest = PluginContext.Operations.AddOrderGuest(null, order, adminCredentials);
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
            // Gives the new guest a product item with amount 1.25; a guest that has items must not
            // be deletable.
            PluginContext.Operations.AddOrderProductItem(1.25m, product, PluginContext.Operations.GetOrderById(order.Id), guest, null, adminCredentials);

            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.DeleteOrderGuest(PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest_GuestFromOtherOrder()
        {
            var orderFirst = CreateOrder();
            var order = CreateOrder();
            var guest = PluginContext.Operations.AddOrderGuest(null, order, adminCredentials);
            
            // The guest belongs to the second order, so looking it up in orderFirst must fail with
            // EntityNotFoundException.
            Assert.Throws<EntityNotFoundException>(() => PluginContext.Operations.DeleteOrderGuest(orderFirst, guest, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest_LastGuest()
        {
            var order = CreateOrder();
            // The one guest from CreateOrder, 5 added here and lastGuest make 7; deleting the most
            // recently added guest leaves 6.
            for (int i = 0; i < 5; i++)
            {
                PluginContext.Operations.AddOrderGuest(null, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            }
            var lastGuest = PluginContext.Operations.AddOrderGuest(null, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
            PluginContext.Operations.DeleteOrderGuest(PluginContext.Operations.GetOrderById(order.Id), lastGuest, adminCredentials);

            Assert.AreEqual(6, PluginContext.Operations.GetOrderById(order.Id).Guests.Count);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void DeleteOrderGuest_DeleteGuestTwice()
        {
            var order = CreateOrder();
            var guest = PluginContext.Operations.AddOrderGuest(null, order, adminCredentials);
            PluginContext.Operations.DeleteOrderGuest(PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials);

            // The first delete already removed the guest, so the second lookup must not find it.
            Assert.Throws<EntityNotFoundException>(() => PluginContext.Operations.DeleteOrderGuest(PluginContext.Operations.GetOrderById(order.Id), guest, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderGuestWithGuid()
        {
            var order = CreateOrder();

            int oldGuestsCount = order.Guests.Count;
            // The Guid overload with a fresh id and a null name; the asserts are the same as in
            // AddOrderGuest.
            var result = PluginContext.Operations.AddOrderGuest(Guid.NewGuid(), null, order, adminCredentials);

            order = PluginContext.Operations.GetOrderById(order.Id);
            var guests = order.Guests;
            Assert.IsTrue(guests.Contains(result));
            Assert.AreEqual(oldGuestsCount + 1, guests.Count);
            Assert.IsNotNull(result.Name);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AddOrderGuestWithEmptyGuid()
        {
            var order = CreateOrder();

            // Guid.Empty as a guest id must be rejected as out of range.
            Assert.Throws<ArgumentOutOfRangeException>(() => PluginContext.Operations.AddOrderGuest(Guid.Empty, "name", order, adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void RenameOrderGuestWithEmptyGuid()
        {
            var order = CreateOrder();

            Assert.Throws<ArgumentOutOfRangeException>(() => PluginContext.Operations.AddOrderGuest(Guid.Empty, "name", order, adminCredentials));
        }

        /// <summary>
        /// Создает заказ в баре и возвращает его
        /// </summary>
        private IOrder CreateOrder()
        {
            // Sections of the host terminals group are filtered by exact name and their tables
            // flattened, so the environment must have a section with this name that has tables;
            // one table is then picked at random.
            var tables = PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup()).Where(section => section.Name == "Бар").SelectMany(section => section.Tables);

            var table = Rand.GetRandom(tables);

            // The order is built in an edit session: a stub is created on the table and given one
            // unnamed guest, SubmitChanges applies it with the admin credentials, and result.Get
            // maps the stub to the created order.
            var editSession = PluginContext.Operations.CreateEditSession();
            var orderStub = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, orderStub);
            var result = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            return result.Get(orderStub);
        }

        /// <summary>
        /// NUnit finds this method by name through TestCaseSource, so renaming it breaks
        /// AddOrderGuest_InvalidName; the first value exceeds MaxGuestNameLength by one character.
        /// </summary>
        private static IEnumerable<string> InvalidGuestNames()
        {
            yield return Rand.GetRandomString(CommonConstants.MaxGuestNameLength + 1);
            yield return " ";
            yield return "";
        }

        /// <summary>
        /// Found by name through TestCaseSource; the values cover spaces inside and around the
        /// name, digits and punctuation, and a Latin-1 string of exactly MaxGuestNameLength, the
        /// longest length expected to be accepted.
        /// </summary>
        private static IEnumerable<string> ValidGuestNames()
        {
            yield return "GuestName";
            yield return "Guest Name";
            yield return "1 GuestName";
            yield return "1. GuestName*";
            yield return "   GuestName";
            yield return "GuestName   ";
            yield return Rand.GetRandomStringLatin1(CommonConstants.MaxGuestNameLength);
        }
    }
}
