/*
 * Checks how cafe session operations and order waiter changes behave against a live environment.
 * All calls go through PluginContext.Operations. SetUp authenticates three users by PIN and loads
 * a waiter before each test. Each test first puts the cafe session into a known state through the
 * two helpers, which use the centralized-delivery credentials, and then calls the operation under
 * test. Session state carries over between tests, so nothing relies on test order. The
 * waiter-change tests open a personal session and then a cafe session as admin, and close them in
 * reverse order at the end.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
	/// <summary>
	/// Тесты для операций <see cref="IOperationService"/>, связанных с кафе сессией
	/// </summary>
	[TestFixture]
	public sealed class CafeSessionOperations : TestFixtureBase
	{
		/// <summary>
		/// These are filled anew before each test. Admin credentials submit edits, payments and
		/// cancellations, while the centralized-delivery credentials drive the session-state
		/// helpers.
		/// </summary>
		private ICredentials adminCredentials;
		private ICredentials waiterCredentials;
		private ICredentials userForCentralizedDeliveryCredentials;
		/// <summary>
		/// This user is passed as the new waiter in the ChangeOrderWaiter tests and is loaded by an
		/// environment-specific id.
		/// </summary>
		private IUser waiter;

		/// <summary>
		/// The PINs and the waiter id must exist in the target environment, or every test fails
		/// here.
		/// </summary>
		protected override void SetUp()
		{
			adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
			waiterCredentials = PluginContext.Operations.AuthenticateByPin("111");
			userForCentralizedDeliveryCredentials = PluginContext.Operations.AuthenticateByPin("12344321");
			waiter = PluginContext.Operations.GetUserById(EnvironmentSpecificValues.WaiterId);
		}

		#region OpenCafeSession

		[Test, Category("EnvironmentSpecific")]
		public void OpenCafeSession_PersonalSessionIsNotOpened()
		{
			// The cafe session is closed first, so the expected failure cannot come from a session
			// that is already open.
			CheckIsCafeSessionOpenedAndCloseIt();

			Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.OpenCafeSession(adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void OpenCafeSession_CredentialsAreNull()
		{
			CheckIsCafeSessionOpenedAndCloseIt();

			// The null argument should be rejected with ArgumentNullException rather than a
			// constraint or permission error.
			Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.OpenCafeSession(null));
		}

		[Test, Category("EnvironmentSpecific")]
		public void OpenCafeSession_UserWithoutPermissions()
		{
			CheckIsCafeSessionOpenedAndCloseIt();

			// The waiter credentials are expected to lack the right to open a cafe session.
			Assert.Throws<PermissionDeniedException>(() => PluginContext.Operations.OpenCafeSession(waiterCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void OpenCafeSession_PluginUser()
		{
			CheckIsCafeSessionOpenedAndCloseIt();

			// No personal session is opened for this user before the call, unlike the admin case
			// above.
			PluginContext.Operations.OpenCafeSession(userForCentralizedDeliveryCredentials);

			Assert.IsTrue(PluginContext.Operations.IsAllCafeSessionsOpen());
		}

		[Test, Category("EnvironmentSpecific")]
		public void OpenCafeSession_CafeSessionIsOpened()
		{
			CheckIsCafeSessionOpenedAndCloseIt();
			// The session is opened once here, so the second call below runs into the already-open
			// constraint.
			PluginContext.Operations.OpenCafeSession(userForCentralizedDeliveryCredentials);

			Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.OpenCafeSession(userForCentralizedDeliveryCredentials));
		}
		
		#endregion

		#region CloseCafeSession

		[Test, Category("EnvironmentSpecific")]
		public void CloseCafeSession_PersonalSessionIsNotOpened()
		{
			// The session is made open first, so the expected failure comes from the admin's
			// session state and not from a closed cafe session.
			CheckIsCafeSessionClosedAndOpenIt();

			Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.CloseCafeSession(adminCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void CloseCafeSession_CredentialsAreNull()
		{
			CheckIsCafeSessionClosedAndOpenIt();

			Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.CloseCafeSession(null));
		}

		[Test, Category("EnvironmentSpecific")]
		public void CloseCafeSession_UserWithoutPermissions()
		{
			CheckIsCafeSessionClosedAndOpenIt();

			Assert.Throws<PermissionDeniedException>(() => PluginContext.Operations.CloseCafeSession(waiterCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void CloseCafeSession_CafeSessionIsClosed()
		{
			CheckIsCafeSessionClosedAndOpenIt();
			// The session is closed once here, so the second close below runs into the
			// already-closed constraint.
			PluginContext.Operations.CloseCafeSession(userForCentralizedDeliveryCredentials);

			Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.CloseCafeSession(userForCentralizedDeliveryCredentials));
		}

		[Test, Category("EnvironmentSpecific")]
		public void CloseCafeSession_NewDelivery()
		{
			CheckIsCafeSessionClosedAndOpenIt();
			// The test passes when closing succeeds with a new, uncancelled delivery present,
			// since no exception is expected.
			CreateDelivery();

            PluginContext.Operations.CloseCafeSession(userForCentralizedDeliveryCredentials);
		}

	    [Test, Category("EnvironmentSpecific")]
		public void CloseCafeSession_CancelledDelivery()
		{
			CheckIsCafeSessionClosedAndOpenIt();

			// Single throws if no cancel cause has exactly this name, or if more than one does.
			IDeliveryCancelCause cause = PluginContext.Operations.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");
			IDeliveryOrder newDelivery = CreateDelivery();
            // The delivery is cancelled before closing, so the test checks that a cancelled
            // delivery does not block the close.
            PluginContext.Operations.CancelNewDelivery(adminCredentials, newDelivery, cause, null);
            PluginContext.Operations.CloseCafeSession(userForCentralizedDeliveryCredentials);
		}

        [Test, Category("EnvironmentSpecific")]
        public void CloseCafeSession_PluginUser()
        {
            CheckIsCafeSessionClosedAndOpenIt();

            PluginContext.Operations.CloseCafeSession(userForCentralizedDeliveryCredentials);

            // The check is done after closing with the same plugin credentials that opened the
            // session in the helper.
            Assert.IsFalse(PluginContext.Operations.IsAllCafeSessionsOpen());
        }

		#endregion

		#region ChangeOrderWaiter

		[Test, Category("EnvironmentSpecific")]
		public void MoveCloseOrderToAnotherWaiter()
		{
			CheckIsCafeSessionOpenedAndCloseIt();

			// The order is created while the cafe session is closed, and sessions are opened only
			// afterwards.
			IOrder order = CreateOrder();

			IOrderGuestItem orderGuest = order.Guests.Single();
			IProduct product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.BaguetteId);
			PluginContext.Operations.OpenPersonalSession(adminCredentials, null, null);
			PluginContext.Operations.OpenCafeSession(adminCredentials);

			// The order is fetched again by id before each call, rather than reusing the instance
			// returned by CreateOrder.
			PluginContext.Operations.AddOrderProductItem(Guid.NewGuid(), 2, product, PluginContext.Operations.GetOrderById(order.Id), orderGuest, null, adminCredentials);
			IPaymentType paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			// The payment amount matches the quantity of 2 added above. For example, a price of
			// 150 gives a payment of 300.
			PluginContext.Operations.AddPaymentItem(product.Price * 2, null, paymentType, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

			PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), null);

			// After PayOrder, changing the waiter is expected to fail with a constraint violation.
			Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.ChangeOrderWaiter(PluginContext.Operations.GetOrderById(order.Id), waiter, adminCredentials));

			PluginContext.Operations.CloseCafeSession(adminCredentials);
			PluginContext.Operations.ClosePersonalSession(adminCredentials, null);
		}

		[Test, Category("EnvironmentSpecific")]
		public void MoveCancelDeliveryToAnotherWaiter()
		{
			CheckIsCafeSessionOpenedAndCloseIt();

			IDeliveryCancelCause cause = PluginContext.Operations.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");
			IDeliveryOrder order = CreateDelivery();

			PluginContext.Operations.OpenPersonalSession(adminCredentials, null, null);
			PluginContext.Operations.OpenCafeSession(adminCredentials);

			PluginContext.Operations.CancelNewDelivery(adminCredentials, order, cause, null);

		    // The delivery is reloaded after cancellation, so ChangeOrderWaiter receives its
		    // cancelled state and should refuse it with NotSupportedException.
		    order = PluginContext.Operations.GetDeliveryOrderById(order.Id);
			Assert.Throws<NotSupportedException>(() => PluginContext.Operations.ChangeOrderWaiter(order, waiter, adminCredentials));

			PluginContext.Operations.CloseCafeSession(adminCredentials);
			PluginContext.Operations.ClosePersonalSession(adminCredentials, null);
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Closes the cafe session only when it reports open. Closing an already closed session
		/// throws, as CloseCafeSession_CafeSessionIsClosed shows.
		/// </summary>
		private void CheckIsCafeSessionOpenedAndCloseIt()
		{
			if (PluginContext.Operations.IsAllCafeSessionsOpen())
			{
				PluginContext.Operations.CloseCafeSession(userForCentralizedDeliveryCredentials);
			}
		}

		/// <summary>
		/// Opens the cafe session only when it reports closed. A second open throws, as
		/// OpenCafeSession_CafeSessionIsOpened shows.
		/// </summary>
		private void CheckIsCafeSessionClosedAndOpenIt()
		{
			if (!PluginContext.Operations.IsAllCafeSessionsOpen())
			{
				PluginContext.Operations.OpenCafeSession(userForCentralizedDeliveryCredentials);
			}
		}

		private IOrder CreateOrder()
		{
			// A random table is chosen from all tables in the host terminal group's sections named
			// "Бар".
			ITable table = Rand.GetRandom(
				PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup())
					.Where(section => section.Name == "Бар")
					.SelectMany(section => section.Tables));
			IEditSession edit = PluginContext.Operations.CreateEditSession();
			INewOrderStub order = edit.CreateOrder(table);
			edit.AddOrderGuest(null, order);
			// Get maps the new-order stub to the saved order in the result of SubmitChanges.
			return PluginContext.Operations.SubmitChanges(adminCredentials, edit).Get(order);
		}

        private IDeliveryOrder CreateDelivery()
        {
            // The current time is the order date, and the expected delivery time is set one hour
            // after it.
            DateTime now = DateTime.Now;
            PhoneDto phone = new PhoneDto
            {
                PhoneValue = "+71112227979",
                IsMain = true
            };
            AddressDto address = new AddressDto
            {
                StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
                RegionId = Guid.Empty,
                House = "79",
                Flat = "13"
            };
            IClient client = PluginContext.Operations.GetClientById(EnvironmentSpecificValues.TrofimovId);
            DateTime time = now.AddHours(1);
            // Last picks the final order type with the DeliveryByClient service type, and throws
            // InvalidOperationException if there is none.
            IOrderType deliveryOrderType = PluginContext.Operations.GetOrderTypes().Last(t => t.OrderServiceType == Data.Organization.OrderServiceTypes.DeliveryByClient);
            TimeSpan procCookingTime = TimeSpan.FromMinutes(60);
            // The last user in the list is passed to CreateDeliveryOrder as its user argument.
            IUser pluginUser = PluginContext.Operations.GetUsers().Last();

            IProduct product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

            IEditSession order = PluginContext.Operations.CreateEditSession();
            INewDeliveryOrderStub deliveryStub = order.CreateDeliveryOrder(
                Guid.NewGuid(), Guid.NewGuid(), Rand.GetRandomInt32(10000, 99999), now, phone.PhoneValue, address, time, deliveryOrderType, client, pluginUser, procCookingTime, false);
            // A single guest with a random seven-letter Latin name gets one unit of the sausage
            // product.
            INewOrderGuestItemStub guestStub = order.AddOrderGuest(Rand.GetRandomStringLatin1(7), deliveryStub);
            order.AddOrderProductItem(1, product, deliveryStub, guestStub, null);
            return PluginContext.Operations.SubmitChanges(adminCredentials, order).Get(deliveryStub);
        }

	    #endregion
    }
}
