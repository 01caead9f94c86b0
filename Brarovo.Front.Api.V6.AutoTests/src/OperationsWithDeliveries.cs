/*
 * Exercises delivery-order operations of the front API against a live, pre-configured environment
 * through IOperationService. Almost every test first builds a fresh order with
 * CreateDeliveryOrder. That helper opens an edit session, queues the order, its guests and one
 * product item, submits with the given credentials and returns the stored order. A test then
 * either queues further changes in a new edit session and submits them, or calls operation-service
 * methods that take credentials directly, and re-reads the order by id to check what the server
 * stored. A static counter shared by the tests supplies delivery numbers, and some tests open or
 * close the cafe session, which is server state shared between tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using NUnit.Framework;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
	/// <summary>
	/// Every test is in the EnvironmentSpecific category. They depend on ids from
	/// EnvironmentSpecificValues and on users, payment types, discount types, marketing sources and
	/// cancel causes that the target server must already hold, several of them found by exact name.
	/// </summary>
	[TestFixture]
	public sealed class OperationsWithDeliveries : TestFixtureBase
	{
		/// <summary>
		/// Name the tests expect the server to give a guest added with a null name. The
		/// several-guests test expects it even when the null-named guest is second, so the default
		/// does not follow the guest's position.
		/// </summary>
		private const string FirstGuestName = "Гость 1";

		/// <summary>
		/// Resolved in SetUp from the global ServiceProvider; every server call in the fixture goes
		/// through this instance.
		/// </summary>
		private IOperationService operationService;
		/// <summary>
		/// Credentials used for creating orders, submitting edit sessions, payments, discounts and
		/// cancellations.
		/// </summary>
		private ICredentials adminCredentials;
		/// <summary>
		/// Used only to open or close the cafe session, in CancelDelivery and the Z-prefixed prepay
		/// tests.
		/// </summary>
		private ICredentials userForCentralizedDeliveryCredentials;
		/// <summary>
		/// Shared by every test because it is static. Each test reads it and post-increments it, so
		/// the first test gets 1, the next 2, and so on, giving each created delivery a distinct
		/// number within one run. Tests declare a local of the same name, which hides this field,
		/// so inside them it must be written with the class prefix.
		/// </summary>
		private static int deliveryNumber = 1;

		/// <summary>
		/// Fetches the service and logs both users in by PIN. Every test reads these fields, so an
		/// authentication failure here stops the test before any order is made.
		/// </summary>
		protected override void SetUp()
		{
			this.operationService = ServiceProvider.Instance.GetService<IOperationService>();
			this.adminCredentials = operationService.AuthenticateByPin("777");
			this.userForCentralizedDeliveryCredentials = operationService.AuthenticateByPin("12344321");
		}

		/// <summary>
		/// Должен создасться заказ доставки с указанными коректными параметрами.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery()
		{
			// The local keeps the old value while the shared counter moves on, so a later test
			// cannot be handed this same number.
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			// Two guests, the first with a null name, a courier order type and an operator. The
			// helper puts its single product item on the last guest only, which is why the order
			// has one item despite two guests.
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 2, new List<string>{ null, "Петр Сергеевич" }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			Assert.AreEqual(2, deliveryOrder.Guests.Count);
			// The estimated guest count starts equal to the number of guests actually added, here
			// 2.
			Assert.AreEqual(2, deliveryOrder.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[0].Name);
			Assert.AreEqual("Петр Сергеевич", deliveryOrder.Guests[1].Name);
			Assert.AreEqual(1, deliveryOrder.Items.Count);
			// Nothing sets OriginName at creation, so it stays null until ChangeOrderOriginName is
			// used.
			Assert.IsNull(deliveryOrder.OriginName);
			Assert.AreEqual(OrderServiceTypes.DeliveryByCourier, deliveryOrder.OrderType.OrderServiceType);
			Assert.AreEqual(OrderStatus.New, deliveryOrder.Status);
			// A newly created delivery starts as a New order waiting to be accepted.
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			// The tests expect 100 for one unit of the environment's product with no discount.
			// AddDeliveryDiscountToDelivery expects the same order shape to fall to 95 after a
			// discount.
			Assert.AreEqual(100M, deliveryOrder.ResultSum);
		}

		/// <summary>
		/// Не должен создасться заказ доставки без гостей.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_OrderWithoutGuests()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);

			Assert.Throws<ConstraintViolationException>(() =>
			{
				// guestsCount 0 with a null name list does not crash the helper: its guest loop
				// never reads the list and no product item is added. The order reaches the server
				// with no guests and no items, and a constraint check rejects it.
				CreateDeliveryOrder(true, deliveryNumber, true, true, client, 0, null, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			});
		}

		/// <summary>
		/// Не должен создасться заказ доставки без идентификатора доставки.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_DeliveryIdIsNull()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);

			Assert.Throws<ArgumentOutOfRangeException>(() =>
			{
				// hasDeliveryId false makes the helper pass Guid.Empty as the second GUID. The
				// server rejects it with ArgumentOutOfRangeException instead of generating an id.
				CreateDeliveryOrder(false, deliveryNumber, true, true, client, 1, new List<string>{ null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			});
		}

		/// <summary>
		/// Должен создасться заказ доставки без указания номера.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_DeliveryNumberIsNull()
		{
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			// A null number is accepted. The helper passes number through unchanged, and this test
			// does not touch the shared counter.
			var deliveryOrder = CreateDeliveryOrder(true, null, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			Assert.AreEqual(1, deliveryOrder.Guests.Count);
			Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[0].Name);
			Assert.AreEqual(1, deliveryOrder.Items.Count);
			Assert.IsNull(deliveryOrder.OriginName);
			Assert.AreEqual(OrderServiceTypes.DeliveryByCourier, deliveryOrder.OrderType.OrderServiceType);
			Assert.AreEqual(OrderStatus.New, deliveryOrder.Status);
			// With no number the order still gets the same guest, item, type, status and sum as a
			// numbered one.
			Assert.AreEqual(100M, deliveryOrder.ResultSum);
		}
		/// <summary>
		/// Не должен создасться заказ доставки без телефона.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_PhoneIsNull()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
		
			Assert.Throws<ArgumentNullException>(() =>
				{
					// hasPhone false still builds a PhoneDto, but with PhoneValue null, and only
					// that value reaches CreateDeliveryOrder. The failure is an argument check,
					// not a constraint violation.
					CreateDeliveryOrder(true, deliveryNumber, false, true, client, 1, new List<string>{ null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
				});
		}

		/// <summary>
		/// A courier delivery needs an address. With hasAddress false the helper passes a null
		/// AddressDto, and the server reports a constraint violation rather than a null argument.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_AddressIsNull_CourierDelivery()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
		
			Assert.Throws<ConstraintViolationException>(() =>
				{
					CreateDeliveryOrder(true, deliveryNumber, true, false, client, 1, new List<string>{ null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
				});
		}

		/// <summary>
		/// Client pickup accepts a null address and otherwise gives the same defaults as a courier
		/// order, delivery status included.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_AddressIsNull_ClientDelivery()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			// Same helper call as the courier case, changing only the order service type.
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, false, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByClient, true, adminCredentials);
			Assert.AreEqual(1, deliveryOrder.Guests.Count);
			Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[0].Name);
			Assert.AreEqual(1, deliveryOrder.Items.Count);
			Assert.IsNull(deliveryOrder.OriginName);
			Assert.AreEqual(OrderServiceTypes.DeliveryByClient, deliveryOrder.OrderType.OrderServiceType);
			Assert.AreEqual(OrderStatus.New, deliveryOrder.Status);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			Assert.AreEqual(100M, deliveryOrder.ResultSum);
		}

		/// <summary>
		/// Не должен создасться заказ самовывоза с указанием адреса.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_ClientDeliveryWithAddress()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);

			Assert.Throws<ConstraintViolationException>(() =>
				{
					// The reverse rule: a client-pickup order that has an address is rejected, so
					// whether an address is present must match the order's service type.
					CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string>{ null }, OrderServiceTypes.DeliveryByClient, true, adminCredentials);
				});
		}
		/// <summary>
		/// Не должен создасться заказ доставки без указания типа заказа.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_OrderTypeIsNull()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client =operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);

			Assert.Throws<ArgumentNullException>(() =>
				{
					// A null order type makes the helper skip its lookup and pass null, which the
					// server rejects as a missing argument.
					CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string>{ null }, null, true, adminCredentials);
				});
		}

		/// <summary>
		/// Не должен создасться заказ доставки с указанием неверного типа заказа.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_WrongOrderType()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);

			Assert.Throws<ConstraintViolationException>(() =>
				{
					// A CommonOrder type must exist on the server, or the helper's Last lookup
					// would throw InvalidOperationException and fail the test. The delivery is
					// rejected only because its type is not a delivery type.
					CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string>{ null }, OrderServiceTypes.CommonOrder, true, adminCredentials);
				});
		}

		/// <summary>
		/// Не должен создасться заказ доставки без указания клиента.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_ClientIsNull()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;

			Assert.Throws<ArgumentNullException>(() =>
				{
					// No client is fetched here. The null goes straight into the helper, and the
					// ArgumentNullException is expected from creation or submit inside it.
					CreateDeliveryOrder(true, deliveryNumber, true, true, null, 1, new List<string>{ null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
				});
		}

		/// <summary>
		/// Должен создасться заказ доставки без указания оператора, который обрабатывает доставку.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDelivery_DeliveryOperatorIsNull()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);

			// hasDeliveryOperator false passes a null user. The order is still created with the
			// same defaults as one that has an operator.
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, false, adminCredentials);

			Assert.AreEqual(1, deliveryOrder.Guests.Count);
			Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[0].Name);
			Assert.AreEqual(1, deliveryOrder.Items.Count);
			Assert.IsNull(deliveryOrder.OriginName);
			Assert.AreEqual(OrderServiceTypes.DeliveryByCourier, deliveryOrder.OrderType.OrderServiceType);
			Assert.AreEqual(OrderStatus.New, deliveryOrder.Status);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			Assert.AreEqual(100M, deliveryOrder.ResultSum);
		}

		/// <summary>
		/// Должен изменением телефон у доставки.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("CorrectPhoneNumbers")]
		public void ChangeDeliveryPhone(string phoneNumber)
		{
			// NUnit runs this once per entry of CorrectPhoneNumbers, found by its name string, so
			// renaming that field breaks the source.
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			IEditSession editSession = operationService.CreateEditSession();
			// Queues the new phone against the order returned by the helper; nothing reaches the
			// server until SubmitChanges.
			editSession.ChangeDeliveryPhone(phoneNumber, deliveryOrder);

			// Passing means only that the submit throws nothing; the stored phone is not read
			// back.
			operationService.SubmitChanges(adminCredentials, editSession);
		}

		/// <summary>
		/// Marked Ignore, so NUnit skips it. When enabled, each IncorrectPhoneNumbers entry must be
		/// queued without error and then fail at submit with a constraint violation.
		/// </summary>
		[Test]
		[Description("RMS-44627")]
		[Ignore("")]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("IncorrectPhoneNumbers")]
		public void ChangeDeliveryPhone_IncorrectPhoneNumber(string phoneNumber)
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryPhone(phoneNumber, deliveryOrder);

			Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		/// <summary>
		/// Должен выкинуться Exception, при передачи пустого телефона.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliveryPhone_PhoneNumberIsNull()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			IEditSession editSession = operationService.CreateEditSession();
			// Queuing a null phone throws nothing. The ArgumentNullException is expected only from
			// SubmitChanges, so this check runs when the session is submitted.
			editSession.ChangeDeliveryPhone(null, deliveryOrder);

			Assert.Throws<ArgumentNullException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		/// <summary>
		/// Должен изменься адрес доставки.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliveryAddress()
		{
			// An all-zero RegionId is accepted here, while an all-zero StreetId is rejected in
			// ChangeDeliveryAddress_StreetIsEmpty.
			AddressDto address = new AddressDto
			{
				StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
				RegionId = Guid.Empty,
				House = "80",
				Flat = "14"
			};

			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryAddress(address, deliveryOrder);

			operationService.SubmitChanges(adminCredentials, editSession);

			// Re-read after submit so the asserts see the stored address. The street comes back as
			// an object, so its Id is compared with the DTO's StreetId.
			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.AreEqual(address.StreetId, deliveryOrder.Address.Street.Id);
			Assert.AreEqual(address.House, deliveryOrder.Address.House);
			Assert.AreEqual(address.Flat, deliveryOrder.Address.Flat);
		}

		/// <summary>
		/// Должен выкинуться Exception, при передачи адреса со пустой улицей.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliveryAddress_StreetIsEmpty()
		{
			// Same address as the passing test except for the all-zero StreetId, so that field
			// alone causes the rejection.
			AddressDto address = new AddressDto
			{
				StreetId = Guid.Empty,
				RegionId = Guid.Empty,
				House = "80",
				Flat = "14"
			};

			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryAddress(address, deliveryOrder);

			// The bad street is caught at submit, not when ChangeDeliveryAddress queues it.
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		/// <summary>
		/// Должен выкинуться Exception, при передачи адреса с пустым номером дома.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCase("")]
		[TestCase(" ")]
		[TestCase(null)]
		public void ChangeDeliveryAddress_HouseIsEmpty(string houseNumber)
		{
			// Empty, whitespace-only and null House values all give the same
			// ArgumentOutOfRangeException, so whitespace counts as empty.
			AddressDto address = new AddressDto
			{
				StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
				RegionId = Guid.Empty,
				House = houseNumber,
				Flat = "14"
			};

			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryAddress(address, deliveryOrder);

			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		/// <summary>
		/// Должен изменьтиться курьер доставки.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliveryCourier()
		{
			// Single throws if no user, or more than one user, has this name, failing the test
			// before any order is created.
			IUser user = operationService.GetUsers().Single(o => o.Name == "7 Админ");

			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			// A new order has no courier, so the submit below is what assigns one.
			Assert.IsNull(deliveryOrder.Courier);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryCourier(true, deliveryOrder, user);

			operationService.SubmitChanges(adminCredentials, editSession);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			// AreEqual calls Equals on the user from GetUsers and the courier of the re-read
			// order, so the result depends on how these objects compare.
			Assert.AreEqual(user, deliveryOrder.Courier);
		}

		/// <summary>
		/// Должен выводиться Exception, при передаче в качестве курьера неправильных данных.
		/// Так как в метод был передан курьер, то это вызывает ошибку, хотя признака CanWork нет ни у одного из трех пользователей.
		/// </summary>
		[Test]
		[Description("RMS-44733")]
		[Ignore("")]
		[Category("EnvironmentSpecific")]
		[TestCase("Vip гость")]
		[TestCase("Поставщик1")]
		[TestCase("1 Официант")]
		public void ChangeDeliveryCourier_IncorrectUser(string name)
		{
			// Ignored. When enabled, each named user must exist exactly once, and making that user
			// the courier must break a constraint at submit.
			IUser user = operationService.GetUsers().Single(o => o.Name == name);

			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryCourier(true, deliveryOrder, user);
		
			Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
		}

		/// <summary>
		/// Должен изменьтиться статус выявления проблемы.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliveryProblemStatus()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			// The problem flag starts false on a new order; the submit below must turn it on.
			Assert.IsFalse(deliveryOrder.HasProblem);
		
			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryProblemStatus(true, deliveryOrder);

			operationService.SubmitChanges(adminCredentials, editSession);
			// Re-read so the assert sees the stored flag rather than the order object returned at
			// creation.
			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);

			Assert.IsTrue(deliveryOrder.HasProblem);
		}

		/// <summary>
		/// Должен возникнуть комментарий проблемы доставки.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliveryProblemComment()
		{
			// A random 15-character Latin string makes a match with a comment left by another run
			// unlikely.
			string comment = Rand.GetRandomStringLatin1(15);

			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			// A new order's problem comment may be null or empty; both pass this check.
			Assert.That(string.IsNullOrEmpty(deliveryOrder.ProblemComment));

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryProblemComment(comment, deliveryOrder);

			operationService.SubmitChanges(adminCredentials, editSession);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.AreEqual(comment, deliveryOrder.ProblemComment);
		}

		/// <summary>
		/// Должен появиться комментарий доставки.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliveryComment()
		{
			string comment = Rand.GetRandomStringLatin1(15);

			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			var deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			// Same precondition for the ordinary delivery comment, which is a separate field from
			// the problem comment.
			Assert.That(string.IsNullOrEmpty(deliveryOrder.Comment));

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryComment(comment, deliveryOrder);

			operationService.SubmitChanges(adminCredentials, editSession);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.AreEqual(comment, deliveryOrder.Comment);
		}

		/// <summary>
		/// Должно изменяться ожидаемое время доставки.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliveryExpectedDeliverTime()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			// The helper uses one DateTime.Now for both the creation time and the expected time
			// one hour later, so the stored CreateTime plus one hour must equal
			// ExpectedDeliverTime exactly.
			Assert.AreEqual(deliveryOrder.CreateTime.AddHours(1), deliveryOrder.ExpectedDeliverTime);
			// One minute after creation, earlier than the one-hour default; the server is expected
			// to accept it.
			DateTime expectedDeliveryTime = deliveryOrder.CreateTime.AddMinutes(1);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryExpectedDeliverTime(expectedDeliveryTime, deliveryOrder);
			operationService.SubmitChanges(adminCredentials, editSession);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.AreEqual(expectedDeliveryTime, deliveryOrder.ExpectedDeliverTime);
		}

		/// <summary>
		/// Должен возникать Exception, при передачи неправильного ожидаемого времени доставки. 
		/// </summary>
		[Test]
		[Description("RMS-44740")]
		[Ignore("")]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliveryExpectedDeliverTime_TimeIsEarlierThanCreateTime()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			// One minute before creation. The test is ignored; when enabled it expects this time
			// to break a constraint at submit.
			DateTime deliveryTime = deliveryOrder.CreateTime.AddMinutes(-1);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryExpectedDeliverTime(deliveryTime, deliveryOrder);

			Assert.Throws<ConstraintViolationException>(() =>
				{
					operationService.SubmitChanges(adminCredentials, editSession);
				});
		}

		/// <summary>
		/// Должно выставляться, что доставка разделена между гостями.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliverySplitBetweenPersons_SingleGuest()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client =  operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			// Splitting starts off. Turning it on must leave the single guest, the estimated count
			// and the default name unchanged.
			Assert.IsFalse(deliveryOrder.SplitBetweenPersons);
			Assert.AreEqual(1, deliveryOrder.Guests.Count);
			Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, deliveryOrder.Guests.Single().Name);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliverySplitBetweenPersons(true, deliveryOrder);
			operationService.SubmitChanges(adminCredentials, editSession);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.IsTrue(deliveryOrder.SplitBetweenPersons);
			Assert.AreEqual(1, deliveryOrder.Guests.Count);
			Assert.AreEqual(1, deliveryOrder.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, deliveryOrder.Guests.Single().Name);
		}

		/// <summary>
		/// Должно выставляться, что доставка разделена между гостями.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliverySplitBetweenPersons_SeveralGuests()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			// The null name sits in the middle. The asserts show that guests keep insertion order
			// and that the null name becomes FirstGuestName even for the second guest.
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 3, new List<string> { "Петр Сергеевич", null, "Vip гость" }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.IsFalse(deliveryOrder.SplitBetweenPersons);
			Assert.AreEqual(3, deliveryOrder.Guests.Count);
			Assert.AreEqual(3, deliveryOrder.EstimatedGuestsCount);
			Assert.AreEqual("Петр Сергеевич", deliveryOrder.Guests[0].Name);
			Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[1].Name);
			Assert.AreEqual("Vip гость", deliveryOrder.Guests[2].Name);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliverySplitBetweenPersons(true, deliveryOrder);
			operationService.SubmitChanges(adminCredentials, editSession);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.IsTrue(deliveryOrder.SplitBetweenPersons);
			Assert.AreEqual(3, deliveryOrder.Guests.Count);
			Assert.AreEqual(3, deliveryOrder.EstimatedGuestsCount);
			Assert.AreEqual("Петр Сергеевич", deliveryOrder.Guests[0].Name);
			Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[1].Name);
			Assert.AreEqual("Vip гость", deliveryOrder.Guests[2].Name);

			// A fresh edit session for the second change, built on the re-read order. The flag
			// goes back to false and the three guests stay untouched.
			editSession = operationService.CreateEditSession();
			editSession.ChangeDeliverySplitBetweenPersons(false, deliveryOrder);
			operationService.SubmitChanges(adminCredentials, editSession);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.IsFalse(deliveryOrder.SplitBetweenPersons);
			Assert.AreEqual(3, deliveryOrder.Guests.Count);
			Assert.AreEqual(3, deliveryOrder.EstimatedGuestsCount);
			Assert.AreEqual("Петр Сергеевич", deliveryOrder.Guests[0].Name);
			Assert.AreEqual(FirstGuestName, deliveryOrder.Guests[1].Name);
			Assert.AreEqual("Vip гость", deliveryOrder.Guests[2].Name);
		}

		/// <summary>
		/// Должен изменьтиться заказа из маркетинговых источников.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeDeliveryMarketingSource()
		{
			// Single by name, so the environment needs exactly one marketing source with this
			// name.
			IMarketingSource marketingSource = operationService.GetMarketingSources().Single(m => m.Name == "Internet");

			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.IsNull(deliveryOrder.MarketingSource);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeDeliveryMarketingSource(deliveryOrder, marketingSource);
			operationService.SubmitChanges(adminCredentials, editSession);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			// Equals is used between the source from GetMarketingSources and the one on the
			// re-read order.
			Assert.AreEqual(marketingSource, deliveryOrder.MarketingSource);
		}


		/// <summary>
		/// Должен изменяться имя заведения, в котором сделан заказ
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeOrderOriginName()
		{
			// 20 characters, the longest length these tests treat as valid;
			// ChangeOrderOriginName_OriginNameLenghtIsMoreThanMax uses 21.
			string originName = Rand.GetRandomStringLatin1(20);
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.IsNull(deliveryOrder.OriginName);

			IEditSession editSession = operationService.CreateEditSession();
			editSession.ChangeOrderOriginName(originName, deliveryOrder);
			operationService.SubmitChanges(adminCredentials, editSession);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.AreEqual(originName, deliveryOrder.OriginName);
		}

		/// <summary>
		/// Вызов OperationServiceExtension.ChangeOrderOriginName метода вызывает исключение при попытке изменить OriginName.
		/// Несмотря на то, что при использовании метода ChangeOrderOriginName, TerminalServer ругается на то,
		/// что данное действие недоступно из внешнего клиента, метод всё еще присутствует в сборках TerminalServer.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeOrderOriginNameTwice()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.IsNull(deliveryOrder.OriginName);

			IEditSession editSession = operationService.CreateEditSession();
			// The first change goes through an edit session and succeeds. The second goes through
			// the direct call with credentials and is expected to throw InvalidOperationException.
			editSession.ChangeOrderOriginName("deliveryClub", deliveryOrder);
			operationService.SubmitChanges(adminCredentials, editSession);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.AreEqual("deliveryClub", deliveryOrder.OriginName);

			Assert.Throws<InvalidOperationException>(() => operationService.ChangeOrderOriginName(Rand.GetRandomStringLatin1(10), deliveryOrder, adminCredentials));
		}

		/// <summary>
		/// Длина OriginName не должна превышать 20 символов.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeOrderOriginName_OriginNameLenghtIsMoreThanMax()
		{
			string originName = Rand.GetRandomStringLatin1(21);
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.IsNull(deliveryOrder.OriginName);

			// 21 characters through the direct call give ArgumentException. Assert.Throws matches
			// the exact type, so a derived exception would fail the test.
			Assert.Throws<ArgumentException>(() => operationService.ChangeOrderOriginName(originName, deliveryOrder, adminCredentials));
		}

		/// <summary>
		/// Должно выкинуться исключение, при передаче пустого имени заведения, в котором сделан заказ.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeOrderOriginName_OriginNameLenghtIsNull()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.IsNull(deliveryOrder.OriginName);

			// Null gives ArgumentNullException. Because Assert.Throws matches the exact type, this
			// is a separate case from the ArgumentException of the length check.
			Assert.Throws<ArgumentNullException>(() => operationService.ChangeOrderOriginName(null, deliveryOrder, adminCredentials));
		}

		/// <summary>
		/// Должен изменьтиться количество гостей заранее.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeEstimatedOrderGuestsCount()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 2, new List<string> { null, null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(2, deliveryOrder.Guests.Count);
			Assert.AreEqual(2, deliveryOrder.EstimatedGuestsCount);

			// A direct call that takes credentials and applies the change without an explicit edit
			// session. The estimate rises to 5 while the real guest count stays 2.
			operationService.ChangeEstimatedOrderGuestsCount(5, deliveryOrder, adminCredentials);

			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.AreEqual(2, deliveryOrder.Guests.Count);
			Assert.AreEqual(5, deliveryOrder.EstimatedGuestsCount);
		}

		/// <summary>
		/// Не должно получиться изменить количество гостей, так как теущее количество гостей больше установленного
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ChangeEstimatedOrderGuestsCount_ReduceGuestsCount()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 2, new List<string> { null, null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(2, deliveryOrder.Guests.Count);
			Assert.AreEqual(2, deliveryOrder.EstimatedGuestsCount);

			// Lowering the estimate to 1, below the 2 guests the order already has, breaks a
			// constraint.
			Assert.Throws<ConstraintViolationException>(() => operationService.ChangeEstimatedOrderGuestsCount(1, deliveryOrder, adminCredentials));
		}

		/// <summary>
		/// Не должен отмениться заказ доставки.
		/// Ругается на то, что в чеке должно остаться одно блюдо.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CancelDelivery()
		{
			// When every cafe session is open, this closes them with the second user, so the
			// cancel runs with them closed. The Z-prefixed tests open them again when not all are
			// open.
			if (operationService.IsAllCafeSessionsOpen())
				operationService.CloseCafeSession(userForCentralizedDeliveryCredentials);
			// Single by name, so exactly one cancel cause with this name must exist.
			IDeliveryCancelCause cancelCause = operationService.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			// Three guests but one product item, on the last guest, as the helper always adds.
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 3, new List<string> {null, null, null}, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			Assert.AreEqual(3, deliveryOrder.EstimatedGuestsCount);

			// Cancelling this new delivery is expected to break a constraint rather than succeed.
			Assert.Throws<ConstraintViolationException>(() => operationService.CancelNewDelivery(adminCredentials, deliveryOrder, cancelCause));
		}

		/// <summary>
		/// Тестирует метод CancelNewDelivery для случая, когда токен пробивается на стороне кухонного принтера.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CancelDelivery_PrintedItems()
		{
			IDeliveryCancelCause cancelCause = operationService.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			// Only IOrderCookingItem entries are sent to print. The order is then re-read so the
			// cancel sees the printed state.
			operationService.PrintOrderItems(adminCredentials, deliveryOrder, deliveryOrder.Items.OfType<IOrderCookingItem>().ToList());
			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);

			Assert.Throws<ConstraintViolationException>(() => operationService.CancelNewDelivery(adminCredentials, deliveryOrder, cancelCause));
		}

		/// <summary>
		/// Тестирует метод CancelNewDelivery для случая, когда токен пробивается на стороне кухонного принтера
		/// и потом удаляется добавляющими последствиями.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CancelDelivery_DeletedPrintedItems()
		{
			string reason = Rand.GetRandomStringLatin1(10);
			// Removal type fetched by a fixed environment id and wrapped in
			// WriteoffOptions.WithoutWriteoff for the deletion below.
			IRemovalType withoutWritingOffRemovalType = operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
			IDeliveryCancelCause cancelCause = operationService.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			operationService.PrintOrderItems(adminCredentials, deliveryOrder, deliveryOrder.Items.OfType<IOrderCookingItem>().ToList());
			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);

			IEditSession editSession = operationService.CreateEditSession();
			// Deletes the first item, the only one the helper added, after it was printed, with a
			// random 10-character reason.
			editSession.DeletePrintedOrderItem(reason, WriteoffOptions.WithoutWriteoff(withoutWritingOffRemovalType), deliveryOrder, deliveryOrder.Items.First());
			operationService.SubmitChanges(adminCredentials, editSession);

			// The order is fetched again inside the lambda so the cancel sees the deletion; the
			// cancel is still expected to fail.
			Assert.Throws<ConstraintViolationException>(() => operationService.CancelNewDelivery(adminCredentials, operationService.GetDeliveryOrderById(deliveryOrder.Id), cancelCause));
		}

		/// <summary>
		/// Тестирует метод CancelNewDelivery для случая, когда заказ был предварительно оплачен.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CancelDelivery_DeliveryWithPayment()
		{
			IPaymentType cashPaymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			IDeliveryCancelCause cancelCause = operationService.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			// An external payment of 100, the sum these orders have without discount, with the
			// flag true and a null third argument.
			operationService.AddExternalPaymentItem(100, true, null, cashPaymentType, deliveryOrder, adminCredentials);
			// Each check re-reads the order, so the payment list comes from the server, not from
			// the object returned at creation.
			Assert.AreEqual(1, operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
			IPaymentItem paymentItem = operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
			// The environment's cash payment type is expected to carry this name.
			Assert.AreEqual("Наличные", paymentItem.Type.Name);
			Assert.IsTrue(paymentItem.IsExternal);

			// A cancel on an order that carries an external payment is expected to break a
			// constraint.
			Assert.Throws<ConstraintViolationException>(() => operationService.CancelNewDelivery(adminCredentials, operationService.GetDeliveryOrderById(deliveryOrder.Id), cancelCause));
		}

		/// <summary>
		/// Не должен удалиться заказ доставки.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteDeleveryOrder()
		{
		
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			// A plain single-guest order; deleting it right after creation is expected to fail
			// with EntityUsingException.
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);

			// Выскакивает ошибка: нельзя удалить заказ, который был изменен (возможно, из-за того, что был создан новый класс
			// DeliveryOrderDiscardedChange, хотя получения данного класса нельзя избежать, так как спрашивать об отмене заказа
			// также в диалоге обязательно).
			Assert.Throws<EntityUsingException>(() => operationService.DeleteOrder(adminCredentials, deliveryOrder));
		}

		/// <summary>
		/// Должен создасться заказ доставки с указанными коректными параметрами.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource("ValidStrings")]
		public void CreateDelivery_FillAllFields(string strHouse, string strBuilding, string strFlat, string strEntrance, string strFloor, 
			string strDoorphone, string strAdditionalInfo, string strIndex, string strName, string strSurname, string strClientComment, 
			string strEmail, string strComment, string strProblem)
		{
			// The last courier order type, the same choice the helper makes; Last throws if none
			// exists.
			IOrderType lastOrderType = operationService.GetOrderTypes().Last(OrderType_ => OrderType_.OrderServiceType == OrderServiceTypes.DeliveryByCourier);
			var guests = new List<IOrderGuestItemStub>();
			IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			// The last user returned by the service acts as delivery operator, as in the helper.
			IUser lastOperator = operationService.GetUsers().Last();
			// Birth date 18 years before now. The later assert compares the whole DateTime, time
			// of day included.
			DateTime birthDate = DateTime.Now.AddYears(-18);
			var phone = new PhoneDto
			{
				PhoneValue = "+71112227980",
				IsMain = true
			};
			var address = new AddressDto
			{
				StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
				House = strHouse,
				Building = strBuilding,
				Flat = strFlat,
				Entrance = strEntrance,
				Floor = strFloor,
				Doorphone = strDoorphone,
				AdditionalInfo = strAdditionalInfo,
				Index = strIndex
			};
			IEditSession session = operationService.CreateEditSession();
			// Creates a new client in the same session. The delivery below references its stub, so
			// the client and the order are stored by the one submit.
			INewClientStub newClientStub = session.CreateClient(Guid.NewGuid(), strName, new List<PhoneDto> { phone }, null, DateTime.Now);
			// This overload takes no GUIDs, and it receives null where the helper passes a cooking
			// time. deliveryNumber here is the static field itself, read without incrementing.
			INewDeliveryOrderStub newDeliveryStub = session.CreateDeliveryOrder(deliveryNumber, DateTime.Now, phone.PhoneValue,
				address, DateTime.Now.AddHours(1), lastOrderType, newClientStub, lastOperator, null);
			// Client changes are queued against the new-client stub before that client exists on
			// the server.
			session.ChangeClientSurname(strSurname, newClientStub);

			session.ChangeClientComment(strClientComment, newClientStub);
			session.ChangeClientEmails(new List<EmailDto>
			{
				new EmailDto {EmailValue = strEmail}
			}, newClientStub);
			session.ChangeClientBirthDate(birthDate, newClientStub);

			// Delivery changes are queued against the new-order stub in the same way, including
			// problem status and problem comment.
			session.ChangeDeliveryComment(strComment, newDeliveryStub);
			session.ChangeDeliveryProblemStatus(true, newDeliveryStub);
			session.ChangeDeliveryProblemComment(strProblem, newDeliveryStub);

			// One guest with a null name and one product item on it, as the helper does for a
			// single guest.
			guests.Add(session.AddOrderGuest(null, newDeliveryStub));

			session.AddOrderProductItem(1, product, newDeliveryStub, guests.Last(), null, OrderItemCourse.MainCourse);

			// Get maps the stub to the stored order that the submit returns.
			IDeliveryOrder deliveryOrder = operationService.SubmitChanges(adminCredentials, session).Get(newDeliveryStub);

			Assert.AreEqual(strName, deliveryOrder.Client.Name);
			Assert.AreEqual(strSurname, deliveryOrder.Client.Surname);
			Assert.AreEqual(strClientComment, deliveryOrder.Client.Comment);
			// Exactly one email must be stored, equal to the string given, whatever its content.
			Assert.AreEqual(strEmail, deliveryOrder.Client.Emails.Single().Value);
			Assert.AreEqual(birthDate, deliveryOrder.Client.BirthDate);

			// The street name the environment's fixed street id is expected to resolve to.
			Assert.AreEqual("Большая Красная", deliveryOrder.Address.Street.Name);
			Assert.AreEqual(strHouse, deliveryOrder.Address.House);
			Assert.AreEqual(strBuilding, deliveryOrder.Address.Building);
			Assert.AreEqual(strFlat, deliveryOrder.Address.Flat);
			Assert.AreEqual(strEntrance, deliveryOrder.Address.Entrance);
			Assert.AreEqual(strFloor, deliveryOrder.Address.Floor);
			Assert.AreEqual(strDoorphone, deliveryOrder.Address.Doorphone);
			Assert.AreEqual(strAdditionalInfo, deliveryOrder.Address.AdditionalInfo);
			Assert.AreEqual(strIndex, deliveryOrder.Address.Index);

			Assert.AreEqual(strComment, deliveryOrder.Comment);
			Assert.IsTrue(deliveryOrder.HasProblem);
			Assert.AreEqual(strProblem, deliveryOrder.ProblemComment);
		}

		/// <summary>
		/// Добавление предоплаты к заказу доставки наличными
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPreliminaryPaymentItemToDeliveryOrder()
		{
			IPaymentType cashPaymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			// 150 is accepted as a prepayment though the order sums 100.
			operationService.AddPreliminaryPaymentItem(150, null, cashPaymentType, deliveryOrder, adminCredentials);

			Assert.AreEqual(1, operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
			IPaymentItem paymentItem = operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
			Assert.AreEqual("Наличные", paymentItem.Type.Name);
			// The stored payment keeps the cash type and is marked preliminary.
			Assert.IsTrue(paymentItem.IsPreliminary);
		}

		/// <summary>
		/// Удаление предоплаты заказа доставки наличными
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePreliminaryPaymentItemFromDeliveryOrder()
		{
			IPaymentType cashPaymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			operationService.AddPreliminaryPaymentItem(150, null, cashPaymentType, deliveryOrder, adminCredentials);

			Assert.AreEqual(1, operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
			IPaymentItem paymentItem = operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
			Assert.AreEqual("Наличные", paymentItem.Type.Name);
			Assert.IsTrue(paymentItem.IsPreliminary);

			// Deletes using the payment item read earlier and a freshly read order; afterwards no
			// payments remain.
			operationService.DeletePreliminaryPaymentItem(paymentItem, operationService.GetDeliveryOrderById(deliveryOrder.Id), adminCredentials);
			Assert.AreEqual(0, operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
		}

		/// <summary>
		/// Предварительно наличными оплачивает доставку. Проводит предоплату.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ZAddCashPreliminaryPaymentItemToDeliveryOrderAndProcess()
		{
			// Opens the cafe session with the second user when not every session is open, the
			// reverse of the step in CancelDelivery.
			if (!operationService.IsAllCafeSessionsOpen())
				operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
			IPaymentType cashPaymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			// Prepays the full sum, unlike the fixed 150 in
			// AddPreliminaryPaymentItemToDeliveryOrder and
			// DeletePreliminaryPaymentItemFromDeliveryOrder.
			operationService.AddPreliminaryPaymentItem(deliveryOrder.FullSum, null, cashPaymentType, deliveryOrder, adminCredentials);

			Assert.AreEqual(1, operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
			IPaymentItem paymentItem = operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
			// ProcessPrepay gets a freshly read order and the payment item with a null last
			// argument. The test passes if nothing is thrown.
			operationService.ProcessPrepay(adminCredentials, operationService.GetDeliveryOrderById(deliveryOrder.Id), paymentItem, null);
		}

		/// <summary>
		/// Предварительно кредиткой оплачивает доставку. Проводит предоплату
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ZAddCardPreliminaryPaymentItemToDeliveryOrderAndProcess()
		{
			if (!operationService.IsAllCafeSessionsOpen())
				operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
			// A card payment type from a fixed environment id, used by this test and the two that
			// follow.
			IPaymentType dinersPaymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			operationService.AddPreliminaryPaymentItem(deliveryOrder.FullSum, null, dinersPaymentType, deliveryOrder, adminCredentials);
			
			Assert.AreEqual(1, operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
			IPaymentItem paymentItem = operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
			operationService.ProcessPrepay(adminCredentials, operationService.GetDeliveryOrderById(deliveryOrder.Id), paymentItem, null);
		}

		/// <summary>
		/// Предварительно кредиткой оплачивает доставку. Изменяет сумму платежа. Проводит предоплату.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ZAddCardPreliminaryPaymentItemToDeliveryOrderChangeSumAndProcess()
		{
			if (!operationService.IsAllCafeSessionsOpen())
				operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
			IPaymentType dinersPaymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			// Starts at 200 and is changed to FullSum before processing.
			operationService.AddPreliminaryPaymentItem(200, null, dinersPaymentType, deliveryOrder, adminCredentials);

			Assert.AreEqual(1, operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
			IPaymentItem paymentItem = operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
			// ChangePaymentItemSum with two null arguments. The order is read again so the change
			// applies to its current state.
			operationService.ChangePaymentItemSum(deliveryOrder.FullSum, null, null, paymentItem, operationService.GetDeliveryOrderById(deliveryOrder.Id), adminCredentials);
			operationService.ProcessPrepay(adminCredentials, operationService.GetDeliveryOrderById(deliveryOrder.Id), paymentItem, null);
		}

		/// <summary>
		/// Кредиткой оплачивает доставку. Проведение предоплаты должно завершиться ошибкой.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ZAddPaymentItemToDeliveryOrderAndProcess()
		{
			if (!operationService.IsAllCafeSessionsOpen())
				operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
			IPaymentType dinersPaymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			// AddPaymentItem is not the preliminary variant, and ProcessPrepay below is expected
			// to break a constraint for such a payment.
			operationService.AddPaymentItem(deliveryOrder.FullSum, null, dinersPaymentType, deliveryOrder, adminCredentials);

			Assert.AreEqual(1, operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
			IPaymentItem paymentItem = operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
			Assert.Throws<ConstraintViolationException>(() =>
				{
					operationService.ProcessPrepay(adminCredentials, operationService.GetDeliveryOrderById(deliveryOrder.Id), paymentItem, null);
				});
		}

		/// <summary>
		/// Внешней кредиткой оплачивает доставку.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void ZAddExternalPaymentItemToDeliveryOrderAndProcess()
		{
			if (!operationService.IsAllCafeSessionsOpen())
				operationService.OpenCafeSession(userForCentralizedDeliveryCredentials);
			IPaymentType dinersPaymentType = operationService.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 1, new List<string> { null }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingAccepting, deliveryOrder.DeliveryStatus);
			// An external payment of the full sum with the flag true; processing it as a prepay is
			// expected to succeed.
			operationService.AddExternalPaymentItem(deliveryOrder.FullSum, true, null, dinersPaymentType, deliveryOrder, adminCredentials);

			Assert.AreEqual(1, operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.Count);
			IPaymentItem paymentItem = operationService.GetDeliveryOrderById(deliveryOrder.Id).Payments.FirstOrDefault();
			operationService.ProcessPrepay(adminCredentials, operationService.GetDeliveryOrderById(deliveryOrder.Id), paymentItem, null);
		}

		/// <summary>
		/// Добавление скидки на доставку. Проверяет конечную сумму заказа
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddDeliveryDiscountToDelivery()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 2, new List<string> { null, "Петр Сергеевич" }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			IDiscountType deliveryDiscount = operationService.GetDiscountTypeById(EnvironmentSpecificValues.OnlyDeliveryDiscountId);
			// A direct call applying the delivery-only discount type. The re-read order's
			// ResultSum falls from 100 to 95.
			operationService.AddDiscount(deliveryDiscount, deliveryOrder, adminCredentials);
			deliveryOrder = operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.AreEqual(deliveryOrder.ResultSum, 95M);
		}

		/// <summary>
		/// Проверка на невозможность добавления скидки на ресторан к доставке
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddRestaurantDiscountToDelivery()
		{
			int deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = CreateDeliveryOrder(true, deliveryNumber, true, true, client, 2, new List<string> { null, "Петр Сергеевич" }, OrderServiceTypes.DeliveryByCourier, true, adminCredentials);
			IDiscountType deliveryDiscount = operationService.GetDiscountTypeById(EnvironmentSpecificValues.RestaurantDiscountId);
			// A restaurant discount on a delivery is rejected with EntityUsingException, not a
			// constraint violation.
			Assert.Throws<EntityUsingException>(() =>
				{
					operationService.AddDiscount(deliveryDiscount, deliveryOrder, adminCredentials);

				});
		}

		/// <summary>
		/// Создание заказа доставки с Guid.Empty вместо необязательных параметров.
		/// Ожидание, что будет сгенерирован RMS Guid заказа.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDeliveryWithEmptyGuid()
		{
			IEditSession editSession = operationService.CreateEditSession();
			// The last active street and the last region. LastOrDefault allows an empty region
			// list, and then RegionId becomes Guid.Empty, which the address tests show the server
			// accepts.
			IStreet street = operationService.GetActiveStreets().Last();
			IRegion region = operationService.GetRegions().LastOrDefault();
			IUser deliveryOperator = operationService.GetUsers().Last();
			var phone = new PhoneDto
				{
					PhoneValue = "+79874563210",
					IsMain = true
				};
			var address = new AddressDto
			{
				StreetId = street.Id,
				RegionId = region == null ? Guid.Empty : region.Id,
				House = "125A",
				Building = "1/2",
				Flat = "149",
			};
			IOrderType orderType = operationService.GetOrderTypes().Last(type => type.OrderServiceType == OrderServiceTypes.DeliveryByCourier);
			DateTime now = DateTime.Now;
			IClient client = operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);

			DateTime expectedDeliverTime = now.AddHours(1);
			deliveryNumber++;

			// First attempt: an all-zero first GUID with a new second GUID. Both the queuing and
			// the submit sit inside the lambda, so the exception may come from either.
			Assert.Throws<ArgumentOutOfRangeException>(() =>
				{
					editSession.CreateDeliveryOrder(Guid.Empty, Guid.NewGuid(), 1149, now, phone.PhoneValue, address, expectedDeliverTime, orderType, client, deliveryOperator, TimeSpan.FromMinutes(60));
					operationService.SubmitChanges(adminCredentials, editSession);
				});

			// Second attempt on the same edit session, this time with the zeros in the second
			// GUID.
			Assert.Throws<ArgumentOutOfRangeException>(() =>
				{
					editSession.CreateDeliveryOrder(Guid.NewGuid(), Guid.Empty, 1149, now, phone.PhoneValue, address, expectedDeliverTime, orderType, client, deliveryOperator, TimeSpan.FromMinutes(60));
					operationService.SubmitChanges(adminCredentials, editSession);
				});
		}

		/// <summary>
		/// Builds one delivery order from switches so each test can vary a single input. The flags
		/// choose whether the second GUID, the phone value, the address and the operator are real
		/// or empty. Submitting with the given credentials stores the order, its guests and one
		/// product item, and the stored order is returned. Exceptions from queuing or submit
		/// propagate unchanged to the caller's Assert.Throws.
		/// </summary>
		private IDeliveryOrder CreateDeliveryOrder(bool hasDeliveryId, int? number, bool hasPhone, bool hasAddress, IClientStub client, int guestsCount,
			IList<string> guestsNames, OrderServiceTypes? orderType, bool hasDeliveryOperator, ICredentials credentials)
		{
			// One timestamp serves as the creation time and as the base for the expected time an
			// hour later, which ChangeDeliveryExpectedDeliverTime depends on.
			var deliveryProductionTime = DateTime.Now;
			PhoneDto phone = !hasPhone ? new PhoneDto {PhoneValue = null, IsMain = true} : new PhoneDto {PhoneValue = "+71112227979", IsMain = true};
			// An address with the fixed street id, an empty region, a house and a flat, or null
			// when hasAddress is false.
			AddressDto address = !hasAddress ? null : new AddressDto {StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId, RegionId = Guid.Empty, House = "79", Flat = "13"};
			DateTime expectedDeliverTime = deliveryProductionTime.AddHours(1);
			// Picks the last order type whose service type matches. A match must exist or Last
			// throws InvalidOperationException, which none of the tests expects.
			IOrderType deliveryOrderType = orderType == null ? null : operationService.GetOrderTypes().Last(OrderType_ => OrderType_.OrderServiceType == orderType);
			TimeSpan cookingTime = TimeSpan.FromMinutes(60);
			// The last user from GetUsers as operator, or null.
			IUser lastOperator = hasDeliveryOperator ? operationService.GetUsers().Last() : null;

			List<IOrderGuestItemStub> guests = new List<IOrderGuestItemStub>();
			IProduct product = operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			IEditSession session = operationService.CreateEditSession();
			// The first GUID is always new. The second is new or Guid.Empty depending on
			// hasDeliveryId, followed by the number, phone value, address, type, client, operator
			// and a 60-minute cooking time.
			INewDeliveryOrderStub newDeliveryOrder = session.CreateDeliveryOrder(
				Guid.NewGuid(), hasDeliveryId ? Guid.NewGuid() : Guid.Empty, number, deliveryProductionTime, phone.PhoneValue, address, expectedDeliverTime, deliveryOrderType,
				client, lastOperator, cookingTime);

			// Indexes guestsNames, so it must hold at least guestsCount entries, nulls allowed.
			// With guestsCount 0 the list is never read and may be null.
			for (int i = 0; i < guestsCount; ++i)
				guests.Add(session.AddOrderGuest(guestsNames[i], newDeliveryOrder));

			// One product of quantity 1 on the last guest. It is skipped with no guests, because
			// guests.Last() would throw on an empty list.
			if (guestsCount != 0)
				session.AddOrderProductItem(1, product, newDeliveryOrder, guests.Last(), null, OrderItemCourse.MainCourse);
			// The whole session is applied by one submit. Validation errors raised here reach the
			// caller, which is where the negative tests catch them.
			return operationService.SubmitChanges(credentials, session).Get(newDeliveryOrder);
		}

		// Набор некорректных телефонных номеров.
		private static readonly string[] IncorrectPhoneNumbers =
		{
			"+71234567890123",
			"8",
			"123 45",
			"1qwertyuiop",
			String.Empty
		};

		// Набор корректных телефонных номеров.
		private static readonly string[] CorrectPhoneNumbers =
		{
			"+70000000000",
			"80000000000",
			"711111111111",
			"7222222222222",
			"+7 (111) 222 33 44"
		};

		/// <summary>
		/// Набор строк для проверки полей заказа доставки. 
		/// </summary>
		private static IEnumerable ValidStrings()
		{
			// Random Latin strings, with each length chosen per field: 10 for the short address
			// fields and index, 500 for additional info, client comment and delivery comment, 60
			// for name, surname and email, and 1000 for the problem comment. Positions follow the
			// parameter order of CreateDelivery_FillAllFields, so reordering either side breaks
			// the mapping.
			yield return new TestCaseData(
				Rand.GetRandomStringLatin1(10),
				Rand.GetRandomStringLatin1(10),
				Rand.GetRandomStringLatin1(10),
				Rand.GetRandomStringLatin1(10),
				Rand.GetRandomStringLatin1(10),
				Rand.GetRandomStringLatin1(10),
				Rand.GetRandomStringLatin1(500),
				Rand.GetRandomStringLatin1(10),
				Rand.GetRandomStringLatin1(60),
				Rand.GetRandomStringLatin1(60),
				Rand.GetRandomStringLatin1(500),
				Rand.GetRandomStringLatin1(60),
				Rand.GetRandomStringLatin1(500),
				Rand.GetRandomStringLatin1(1000));
			// The same fourteen lengths, filled with digit-only strings.
			yield return new TestCaseData(
				Rand.GetRandomStringNumber(10),
				Rand.GetRandomStringNumber(10),
				Rand.GetRandomStringNumber(10),
				Rand.GetRandomStringNumber(10),
				Rand.GetRandomStringNumber(10),
				Rand.GetRandomStringNumber(10),
				Rand.GetRandomStringNumber(500),
				Rand.GetRandomStringNumber(10),
				Rand.GetRandomStringNumber(60),
				Rand.GetRandomStringNumber(60),
				Rand.GetRandomStringNumber(500),
				Rand.GetRandomStringNumber(60),
				Rand.GetRandomStringNumber(500),
				Rand.GetRandomStringNumber(1000));
			// The same lengths again, built by Rand.GetRandomStringSurrogateSymbols, so such
			// characters must round-trip through every field.
			yield return new TestCaseData(
				Rand.GetRandomStringSurrogateSymbols(10),
				Rand.GetRandomStringSurrogateSymbols(10),
				Rand.GetRandomStringSurrogateSymbols(10),
				Rand.GetRandomStringSurrogateSymbols(10),
				Rand.GetRandomStringSurrogateSymbols(10),
				Rand.GetRandomStringSurrogateSymbols(10),
				Rand.GetRandomStringSurrogateSymbols(500),
				Rand.GetRandomStringSurrogateSymbols(10),
				Rand.GetRandomStringSurrogateSymbols(60),
				Rand.GetRandomStringSurrogateSymbols(60),
				Rand.GetRandomStringSurrogateSymbols(500),
				Rand.GetRandomStringSurrogateSymbols(60),
				Rand.GetRandomStringSurrogateSymbols(500),
				Rand.GetRandomStringSurrogateSymbols(1000));
			// From here on, each case uses one fixed punctuation string in all fourteen fields,
			// house, index and email included, and the test expects each one stored verbatim.
			yield return new TestCaseData(
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@",
				"\" .'!?-,*@");
			// Brackets of each kind, angle brackets, a semicolon and a tilde, in every field.
			yield return new TestCaseData(
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~",
				"(){}[]<>;~");
			// Slashes, a backtick and other symbols, including the numero sign, in every field.
			yield return new TestCaseData(
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&",
				"\\/`#№$%^:&");
			// The last fixed set, four characters. The random cases above change from run to run,
			// while these fixed ones stay the same.
			yield return new TestCaseData(
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|",
				"_+=|");
		}
	}
}
