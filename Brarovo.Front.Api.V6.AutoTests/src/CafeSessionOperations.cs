/*
 * Exercises opening and closing of cafe sessions through the operation service, using three
 * credential sets obtained by PIN in SetUp. Session state lives on the server and is shared by all
 * tests, so each test first calls one of the two state helpers to reach a known starting point.
 * The delivery helper builds real orders on the server, which the closing tests use to check that
 * a session can close while a new or cancelled delivery exists. Results depend on the
 * environment's users, PINs, sections, products and cancel causes.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Orders;
using IOrder = Brarovo.Front.Api.Data.Orders.IOrder;

namespace Brarovo.Front.Api.V6.AutoTests.Operations {
    [TestFixture]
    public sealed class CafeSessionOperations : TestFixtureBase {
        private IOperationService operationService;
        private Brarovo.Front.Api.Data.Security.ICredentials adminCredentials;
        private Brarovo.Front.Api.Data.Security.ICredentials waiterCredentials;
        private Brarovo.Front.Api.Data.Security.ICredentials userForCentralizedDeliveryCredentials;

        #region SetUp

        /// <summary>
        /// The PIN 12344321 account is the one that opens and closes sessions successfully in these
        /// tests, while the admin and waiter accounts serve the failure cases.
        /// </summary>
        protected override void SetUp() {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            adminCredentials = operationService.AuthenticateByPin("777");
            waiterCredentials = operationService.AuthenticateByPin("111");
            userForCentralizedDeliveryCredentials = operationService.AuthenticateByPin("12344321");
        }

        #endregion

        #region Opening of cafe session

        [Test]
        [Category("EnvironmentSpecific")]
        public void OpenCafeSession_PersonalSessionIsNotOpened() {
            CheckIsCafeSessionOpenedAndCloseIt();
            // The admin call is expected to fail with a constraint violation, not with a
            // permission error as the waiter case below does.
            Assert.Throws<ConstraintViolationException>(() => operationService.OpenCafeSession(adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void OpenCafeSession_CredentialsAreNull() {
            CheckIsCafeSessionOpenedAndCloseIt();
            Assert.Throws<ArgumentNullException>(() => operationService.OpenCafeSession(null));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void OpenCafeSession_UserWithoutPermissions() {
            CheckIsCafeSessionOpenedAndCloseIt();
            Assert.Throws<PermissionDeniedException>(() => operationService.OpenCafeSession(waiterCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void OpenCafeSession_PluginUser() {
            CheckIsCafeSessionOpenedAndCloseIt();
            // Opening with this account should leave IsAllCafeSessionsOpen reporting true.
            operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
            Assert.IsTrue(operationService.IsAllCafeSessionsOpen());
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void OpenCafeSession_CafeSessionIsOpened() {
            CheckIsCafeSessionOpenedAndCloseIt();
            operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
            // A second open of an already open session must be rejected as a constraint violation.
            Assert.Throws<ConstraintViolationException>(
                () => operationService.OpenCafeSession(userForCentralizedDeliveryCredentials));
        }
        #endregion

        #region Closing of cafe session

        [Test]
        [Category("EnvironmentSpecific")]
        public void CloseCafeSession_PersonalSessionIsNotOpened() {
            CheckIsCafeSessionClosedAndOpenIt();
            Assert.Throws<ConstraintViolationException>(() => operationService.CloseCafeSession(adminCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void CloseCafeSession_CredentialsAreNull() {
            CheckIsCafeSessionClosedAndOpenIt();
            Assert.Throws<ArgumentNullException>(() => operationService.CloseCafeSession(null));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void CloseCafeSession_UserWithoutPermissions() {
            CheckIsCafeSessionClosedAndOpenIt();
            Assert.Throws<PermissionDeniedException>(() => operationService.CloseCafeSession(waiterCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void CloseCafeSession_CafeSessionIsClosed() {
            CheckIsCafeSessionClosedAndOpenIt();
            operationService.CloseCafeSession(userForCentralizedDeliveryCredentials);
            Assert.Throws<ConstraintViolationException>(
                () => operationService.CloseCafeSession(userForCentralizedDeliveryCredentials));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void CloseCafeSession_NewDelivery(){
            CheckIsCafeSessionClosedAndOpenIt();
            // Closing must succeed with a freshly created delivery order on the server; the test
            // passes if no exception is thrown.
            CreateDelivery();
            operationService.CloseCafeSession(userForCentralizedDeliveryCredentials);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void CloseCafeSession_CancelledDelivery() {
            CheckIsCafeSessionClosedAndOpenIt();
            // Single throws unless exactly one cancel cause on the server carries this name, so
            // the test depends on that environment's reference data.
            var deliveryCancelCause =
                operationService.GetDeliveryCancelCauses()
                    .Single(
                        c =>
                        c.Name == "Отказ клиента");
            var deliveryOrder = CreateDelivery();
                operationService.CancelNewDelivery(adminCredentials, deliveryOrder, deliveryCancelCause);
            // Closing must succeed after the delivery was cancelled; the cancel uses admin
            // credentials while the close uses the same account the helper opened the session
            // with.
            operationService.CloseCafeSession(userForCentralizedDeliveryCredentials);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void CloseCafeSession_PluginUser() {
            CheckIsCafeSessionClosedAndOpenIt();
            operationService.CloseCafeSession(userForCentralizedDeliveryCredentials);
            Assert.IsFalse(operationService.IsAllCafeSessionsOpen());
        }
        #endregion

        #region Utility methods

        /// <summary>
        /// Closes only when IsAllCafeSessionsOpen reports true; when it reports false nothing is
        /// done, so a partly open set of sessions is left as it is.
        /// </summary>
        private void CheckIsCafeSessionOpenedAndCloseIt() {
            if (operationService.IsAllCafeSessionsOpen()) {
                operationService.CloseCafeSession(userForCentralizedDeliveryCredentials);
            }
        }

        /// <summary>
        /// Mirror of the helper above: opens only when IsAllCafeSessionsOpen reports false, using
        /// the same account, so closing tests start from an open state.
        /// </summary>
        private void CheckIsCafeSessionClosedAndOpenIt(){
            if (!operationService.IsAllCafeSessionsOpen()) {
                operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
            }
        }

        /// <summary>
        /// Picks a random table from sections named Бар, stages an order with one guest in an edit
        /// session and submits it with admin credentials; Get maps the stub to the created server
        /// order. The guest name is null; the guest tests expect the service to generate one.
        /// </summary>
        private IOrder CreateOrder() {
            var table = Rand.GetRandom(operationService.GetRestaurantSections()
                .Where(section => section.Name == "Бар").SelectMany(section => section.Tables));
            var editSession = operationService.CreateEditSession();
            var orderStub = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, orderStub);
            return operationService.SubmitChanges(adminCredentials, editSession).Get(orderStub);
        }

        /// <summary>
        /// Creates a centralized delivery order for a client and product taken from
        /// EnvironmentSpecificValues, submits it, adds one unit of the product to its first guest,
        /// and returns the order re-read by id.
        /// </summary>
        private Brarovo.Front.Api.Data.Orders.IDeliveryOrder CreateDelivery() {
            var currentDateTime = DateTime.Now;

            var phoneDto = new PhoneDto { PhoneValue = "+71112227979", IsMain = true };
            var address = new AddressDto {
                StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
                RegionId = Guid.Empty,
                House = "79",
                Flat = "13",
            };
            IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
            DateTime plannedTime = currentDateTime.AddHours(1);
            // Last throws InvalidOperationException if no order type has the CentralizedDelivery
            // service type; when several do, the last one listed is used.
            IOrderType orderType = operationService.GetOrderTypes().Last(t=>t.OrderServiceType == OrderServiceTypes.CentralizedDelivery);
            TimeSpan sourceDeliveryTime = TimeSpan.FromMinutes(60);
            // Takes the last user returned and throws if the list is empty.
            var user = operationService.GetUsers().Last();

            var guests = new System.Collections.Generic.List<Brarovo.Front.Api.Editors.Stubs.IOrderGuestItemStub>();

            IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);

            var editSession = operationService.CreateEditSession();
            // Passes two new Guids, a random order number drawn with bounds 10000 and 99999, the
            // current time as creation time, one hour later as planned time, and a 60-minute
            // source delivery time.
            var deliveryOrderStub = editSession.CreateDeliveryOrder(Guid.NewGuid(), Guid.NewGuid(),
                Rand.GetRandomInt32(10000, 99999), currentDateTime, phoneDto.PhoneValue, address, plannedTime,
                orderType, client, user, sourceDeliveryTime);
            // A guest is added here so that Guests.FirstOrDefault below has a guest to attach the
            // product item to.
            guests.Add(editSession.AddOrderGuest(Rand.GetRandomStringLatin1(7), deliveryOrderStub));
            var deliveryOrderOnTheServer = operationService.SubmitChanges(adminCredentials, editSession).Get(deliveryOrderStub);

            operationService.AddOrderProductItem(1m, product, deliveryOrderOnTheServer, deliveryOrderOnTheServer.Guests.FirstOrDefault(), null,
                adminCredentials);

            // Re-fetched by id so the caller receives the server's state after the product item
            // was added, rather than the object read before that call.
            return operationService.GetDeliveryOrderById(deliveryOrderOnTheServer.Id);
        }
        #endregion
    }
}
