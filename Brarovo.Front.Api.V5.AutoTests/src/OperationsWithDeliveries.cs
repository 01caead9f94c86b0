/*
 * NUnit fixture that drives delivery orders end to end through the operation service obtained in
 * SetUp. Most tests call the private CreateDeliveryOrder helper, which builds a delivery in an
 * edit session, adds guests and one product item, submits it with the admin credentials and
 * returns the stored order. A test then records one change in a new edit session, submits it,
 * reloads the order by Id and checks the field. Negative cases wrap the failing call in
 * Assert.Throws and expect one exception type. The static deliveryNumber counter is shared by the
 * whole fixture and advanced by most tests before they create an order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Payments;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Extensions;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	/// <summary>
	/// Операции с доставками
	/// </summary>
	[TestFixture]
	public sealed class OperationsWithDeliveries : TestFixtureBase
	{
		/// <summary>
		/// Счётчик заказов для присвоения номера доставки при его создании
		/// NOTE для того, чтобы операции с доставками не зависели от данных в базе ТХ
		/// </summary>
		private static int deliveryNumber = 1;

		/// <summary>
		/// Фамилия первого гостя
		/// </summary>
		private const string FirstGuestName = "Гость 1";

		/// <summary>
		/// Сервис для операций с доставками
		/// </summary>
		private IOperationService operationService;

		/// <summary>
		/// Учетные данные администратора
		/// </summary>
		private ICredentials adminCredentials;

		/// <summary>
		/// Корректные номера телефонов
		/// </summary>
		private static readonly String[] CorrectPhoneNumbers = {
			"+70000000000", "80000000000", "711111111111", "7222222222222", "+7 (111) 222 33 44"
		};

		/// <summary>
		/// Некорректные номера телефонов
		/// </summary>
		private static readonly String[] IncorrectPhoneNumbers = {
			"+71234567890123", "8", "123 45", "1qwertyuiop", String.Empty
		};

		/// <summary>
		/// Overrides the base fixture's setup hook and fills the two instance fields that every
		/// test uses: the operation service and the admin credentials.
		/// </summary>
		protected override void SetUp()
		{
			this.operationService = ServiceProvider.Instance.GetService<IOperationService>();
			// Signs in with a fixed PIN. The credentials returned here are passed to every
			// SubmitChanges call and every direct service operation below.
			this.adminCredentials = this.operationService.AuthenticateByPin("777");
		}

		/// <summary>
		/// Happy path with two guests. The first guest name is null and the second is given, so the
		/// test expects the server to give the unnamed guest the default FirstGuestName and keep
		/// the other name. The helper adds one product item, to the last guest, hence one item and
		/// an expected result sum of 100. A fresh order is expected to be New, WaitingForCook and
		/// without an origin name.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery()
		{
			// The local takes the current value of the static counter of the same name, then the
			// post-increment advances the shared field. If the counter holds 5, this order gets 5
			// and the field becomes 6, so the next creation gets a different number.
			Int32 deliveryNumber = OperationsWithDeliveries.deliveryNumber++;
			// Most tests attach the order to this same existing client, loaded by an
			// environment-specific id, instead of creating a new client.
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			// Arguments in order: delivery id present, delivery number, valid phone, address
			// present, client, two guests with these names, courier delivery type, delivery
			// operator present, credentials.
			IDeliveryOrder order = this.CreateDeliveryOrder(true, deliveryNumber, true, true, client, 2, new List<String>{ null, "Петр Сергеевич" }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.AreEqual(2, order.Guests.Count);
			Assert.AreEqual(2, order.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, order.Guests[0].Name);
			Assert.AreEqual("Петр Сергеевич", order.Guests[1].Name);
			Assert.AreEqual(1, order.Items.Count);
			Assert.IsNull(order.OriginName);
			Assert.AreEqual(OrderServiceType.DeliveryByCourier, order.Type.OrderServiceType);
			Assert.AreEqual(OrderStatus.New, order.Status);
			Assert.AreEqual(DeliveryStatus.WaitingForCook, order.DeliveryStatus);
			Assert.AreEqual(100, order.ResultSum);
		}

		/// <summary>
		/// With zero guests the helper's loop adds no guest, and because guestsCount is 0 it adds
		/// no product item either. guestsNames is never indexed, so passing null is fine. The empty
		/// order is expected to be rejected with ConstraintViolationException.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_OrderWithoutGuests()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			Assert.Throws<ConstraintViolationException>(() => this.CreateDeliveryOrder(true, number, true, true, client, 0, null, OrderServiceType.DeliveryByCourier, true, this.adminCredentials));
		}

		/// <summary>
		/// Passing false makes the helper send Guid.Empty as the second identifier to
		/// CreateDeliveryOrder. That is expected to fail with ArgumentOutOfRangeException, the same
		/// result CreateDeliveryWithEmptyGuid expects for that slot.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_DeliveryIdIsNull()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			Assert.Throws<ArgumentOutOfRangeException>(() => this.CreateDeliveryOrder(false, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials));
		}

		/// <summary>
		/// The delivery number is optional. Passing null to the nullable number parameter still
		/// yields a normal order, so this test neither reads nor advances the shared counter.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_DeliveryNumberIsNull()
		{
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, null, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.AreEqual(1, order.Guests.Count);
			Assert.AreEqual(1, order.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, order.Guests[0].Name);
			Assert.AreEqual(1, order.Items.Count);
			Assert.IsNull(order.OriginName);
			Assert.AreEqual(OrderServiceType.DeliveryByCourier, order.Type.OrderServiceType);
			Assert.AreEqual(OrderStatus.New, order.Status);
			Assert.AreEqual(100, order.ResultSum);
		}

		/// <summary>
		/// With hasPhone false the helper builds a PhoneDto whose PhoneValue is null, and that null
		/// is passed to CreateDeliveryOrder. ArgumentNullException is expected from inside the
		/// helper.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_PhoneIsNull()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			Assert.Throws<ArgumentNullException>(() => this.CreateDeliveryOrder(true, number, false, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials));
		}

		/// <summary>
		/// A courier delivery needs an address. hasAddress false passes a null AddressDto, and the
		/// call is expected to raise ConstraintViolationException. The next two tests check the
		/// opposite rule for DeliveryByClient.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_AddressIsNull_CourierDelivery()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			Assert.Throws<ConstraintViolationException>(() => this.CreateDeliveryOrder(true, number, true, false, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials));
		}

		/// <summary>
		/// For DeliveryByClient a null address is accepted. The order is created with the same
		/// defaults a courier order gets.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_AddressIsNull_ClientDelivery()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, false, client, 1, new List<String> { null }, OrderServiceType.DeliveryByClient, true, this.adminCredentials);
			Assert.AreEqual(1, order.Guests.Count);
			Assert.AreEqual(1, order.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, order.Guests[0].Name);
			Assert.AreEqual(1, order.Items.Count);
			Assert.IsNull(order.OriginName);
			Assert.AreEqual(OrderServiceType.DeliveryByClient, order.Type.OrderServiceType);
			Assert.AreEqual(OrderStatus.New, order.Status);
			Assert.AreEqual(DeliveryStatus.WaitingForCook, order.DeliveryStatus);
			Assert.AreEqual(100, order.ResultSum);
		}

		/// <summary>
		/// A client pickup order that carries an address is expected to violate a constraint. With
		/// the two tests above, this fixes the rule: an address must be present for courier
		/// delivery and absent for pickup.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_ClientDeliveryWithAddress()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			Assert.Throws<ConstraintViolationException>(() => this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByClient, true, this.adminCredentials));
		}

		/// <summary>
		/// A null orderType makes the helper skip the order type lookup and pass a null IOrderType.
		/// That is expected to throw ArgumentNullException.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_OrderTypeIsNull()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			Assert.Throws<ArgumentNullException>(() => this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, null, true, this.adminCredentials));
		}

		/// <summary>
		/// OrderServiceType.Common resolves to a real order type through GetOrderTypes. A delivery
		/// created with that non-delivery type is expected to be rejected as a constraint
		/// violation.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_WrongOrderType()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			Assert.Throws<ConstraintViolationException>(() => this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.Common, true, this.adminCredentials));
		}

		/// <summary>
		/// A null client is expected to throw ArgumentNullException. The shared counter still
		/// advances even though no order is stored.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_ClientIsNull()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			Assert.Throws<ArgumentNullException>(() => this.CreateDeliveryOrder(true, number, true, true, null, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials));
		}

		/// <summary>
		/// hasDeliveryOperator false passes a null operator. Unlike the other null arguments this
		/// is accepted, and the order comes back with the usual defaults.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDelivery_DeliveryOperatorIsNull()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, false, this.adminCredentials);
			Assert.AreEqual(1, order.Guests.Count);
			Assert.AreEqual(1, order.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, order.Guests[0].Name);
			Assert.AreEqual(1, order.Items.Count);
			Assert.IsNull(order.OriginName);
			Assert.AreEqual(OrderServiceType.DeliveryByCourier, order.Type.OrderServiceType);
			Assert.AreEqual(OrderStatus.New, order.Status);
			Assert.AreEqual(DeliveryStatus.WaitingForCook, order.DeliveryStatus);
			Assert.AreEqual(100, order.ResultSum);
		}

		/// <summary>
		/// TestCaseSource runs this once for each entry of CorrectPhoneNumbers, so every format
		/// (leading plus, leading 8, spaces and parentheses) is its own case. There are no asserts:
		/// a case passes when SubmitChanges does not throw.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific), TestCaseSource(nameof(CorrectPhoneNumbers))]
		public void ChangeDeliveryPhone(String phoneNumber)
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			// The change is recorded in a fresh edit session, separate from the one the helper
			// already submitted. It takes effect only when this session is submitted.
			IEditSession session = this.operationService.CreateEditSession();
			session.ChangeDeliveryPhone(phoneNumber, order);
			this.operationService.SubmitChanges(this.adminCredentials, session);
		}

		/// <summary>
		/// Runs once for each entry of IncorrectPhoneNumbers, which include an empty string and an
		/// overlong number. The change is recorded outside Assert.Throws, so recording it is
		/// expected to succeed and the ConstraintViolationException is expected only from
		/// SubmitChanges.
		/// </summary>
		[Ignore(Reason.DeliveryClientId), Description("RMS-44627")]
		[Test, Category(TestCategory.EnvironmentSpecific), TestCaseSource(nameof(IncorrectPhoneNumbers))]
		public void ChangeDeliveryPhone_IncorrectPhoneNumber(String phoneNumber)
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryPhone(phoneNumber, order);

			Assert.Throws<ConstraintViolationException>(() => this.operationService.SubmitChanges(this.adminCredentials, editSession));
		}

		/// <summary>
		/// A null phone is a separate case from bad formats. It is expected to raise
		/// ArgumentNullException rather than ConstraintViolationException, again only when the
		/// session is submitted.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliveryPhone_PhoneNumberIsNull()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryPhone(null, order);

			Assert.Throws<ArgumentNullException>(() => this.operationService.SubmitChanges(this.adminCredentials, editSession));
		}

		/// <summary>
		/// Replaces the helper's default address with another house and flat on the same
		/// environment-specific street. The order is then reloaded by Id so the asserts read stored
		/// values and not the object in memory.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliveryAddress()
		{
			AddressDto address = new AddressDto
			{
				StreetId		= EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
				RegionId		= Guid.Empty,
				House			= "80",
				Flat			= "14"
			};
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryAddress(address, order);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			// Reloading is needed because the variable still holds the object returned at
			// creation. The street is compared by Id because the DTO carries only ids.
			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.AreEqual(address.StreetId, order.Address.Street.Id);
			Assert.AreEqual(address.House, order.Address.House);
			Assert.AreEqual(address.Flat, order.Address.Flat);
		}

		/// <summary>
		/// An address whose StreetId is Guid.Empty is expected to fail with
		/// ArgumentOutOfRangeException at submit. RegionId is also Guid.Empty in the successful
		/// test above, so only the street id decides the result here.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliveryAddress_StreetIsEmpty()
		{
			AddressDto address = new AddressDto
			{
				StreetId		= Guid.Empty,
				RegionId		= Guid.Empty,
				House			= "80",
				Flat			= "14"
			};
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryAddress(address, order);
			Assert.Throws<ArgumentOutOfRangeException>(() => this.operationService.SubmitChanges(this.adminCredentials, editSession));
		}

		/// <summary>
		/// Three cases: empty, a single space and null. All are expected to fail the same way, so a
		/// house number made only of whitespace counts as missing.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		[TestCase("")]
		[TestCase(" ")]
		[TestCase(null)]
		public void ChangeDeliveryAddress_HouseIsEmpty(String houseNumber)
		{
			AddressDto address = new AddressDto
			{
				StreetId		= EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
				RegionId		= Guid.Empty,
				House			= houseNumber,
				Flat			= "14"
			};
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryAddress(address, order);
			Assert.Throws<ArgumentOutOfRangeException>(() => this.operationService.SubmitChanges(this.adminCredentials, editSession));
		}

		/// <summary>
		/// Looks up the courier by exact name. Single throws if no user, or more than one user, has
		/// that name, and the test then fails before any order is created. A new order has no
		/// courier; after the change the reloaded order's courier must equal the chosen user.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliveryCourier()
		{
			IUser user = this.operationService.GetUsers().Single(o => o.Name == "7 Админ");
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.IsNull(order.Courier);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryCourier(true, order, user);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.AreEqual(user, order.Courier);
		}

		/// <summary>
		/// Each TestCase names a user who is expected to be unsuitable as a courier. Assigning that
		/// user is expected to fail only when the session is submitted.
		/// </summary>
		[Ignore(Reason.DeliveryClientId), Description("RMS-44733")]
		[Test, Category(TestCategory.EnvironmentSpecific), TestCase("Vip гость"), TestCase("Поставщик1"), TestCase("1 Официант")]
		public void ChangeDeliveryCourier_IncorrectUser(String name)
		{
			IUser user = this.operationService.GetUsers().Single(o => o.Name == name);
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryCourier(true, order, user);
			Assert.Throws<ConstraintViolationException>(() => this.operationService.SubmitChanges(this.adminCredentials, editSession));
		}

		/// <summary>
		/// New orders start without the problem flag. Setting it to true through the session must
		/// survive a reload.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliveryProblemStatus()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.IsFalse(order.HasProblem);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryProblemStatus(true, order);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.IsTrue(order.HasProblem);
		}

		/// <summary>
		/// A random 15-character Latin-1 string makes the stored value easy to tell apart from
		/// other data. A new order is expected to have a null or empty problem comment.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliveryProblemComment()
		{
			String newComment = Rand.GetRandomStringLatin1(15);
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.That(String.IsNullOrEmpty(order.ProblemComment));

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryProblemComment(newComment, order);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.AreEqual(newComment, order.ProblemComment);
		}

		/// <summary>
		/// Same pattern as the problem comment test, applied to the ordinary delivery comment.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliveryComment()
		{
			String newComment = Rand.GetRandomStringLatin1(15);
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.That(String.IsNullOrEmpty(order.Comment));

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryComment(newComment, order);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.AreEqual(newComment, order.Comment);
		}

		/// <summary>
		/// The helper sets the expected deliver time to creation time plus one hour, so the first
		/// assert checks that the server stores that offset unchanged. Example: created at 12:00,
		/// expected at 13:00. The test then moves it to 12:01, one minute after creation, and
		/// checks the reloaded value.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliveryExpectedDeliverTime()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.AreEqual(order.CreateTime.AddHours(1), order.ExpectedDeliverTime);
			DateTime newExpectedTime = order.CreateTime.AddMinutes(1);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryExpectedDeliverTime(newExpectedTime, order);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.AreEqual(newExpectedTime, order.ExpectedDeliverTime);
		}

		/// <summary>
		/// Moves the expected time one minute before creation, for example to 11:59 for an order
		/// created at 12:00. That change is expected to be rejected on submit.
		/// </summary>
		[Ignore(Reason.DeliveryClientId), Description("RMS-44740")]
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliveryExpectedDeliverTime_TimeIsEarlierThanCreateTime()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			DateTime newExpectedTime = order.CreateTime.AddMinutes(-1D);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryExpectedDeliverTime(newExpectedTime, order);
			Assert.Throws<ConstraintViolationException>(() => this.operationService.SubmitChanges(this.adminCredentials, editSession));
		}

		/// <summary>
		/// Turning on split between persons must leave the guests unchanged. There is one guest
		/// with the default name before and after, and EstimatedGuestsCount stays 1.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliverySplitBetweenPersons_SingleGuest()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.IsFalse(order.SplitBetweenPersons);
			Assert.AreEqual(1, order.Guests.Count);
			Assert.AreEqual(1, order.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, order.Guests.Single().Name);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliverySplitBetweenPersons(true, order);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.IsTrue(order.SplitBetweenPersons);
			Assert.AreEqual(1, order.Guests.Count);
			Assert.AreEqual(1, order.EstimatedGuestsCount);
			Assert.AreEqual(FirstGuestName, order.Guests.Single().Name);
		}

		/// <summary>
		/// Guest names are given with the null in the middle. The test expects the null-named guest
		/// at index 1 to get the default FirstGuestName, so the default does not depend on
		/// position. Guest order and count are checked before and after each toggle.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliverySplitBetweenPersons_SeveralGuests()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order =
				this.CreateDeliveryOrder(true, number, true, true, client, 3, new List<String> { "Петр Сергеевич", null, "Vip гость" }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.IsFalse(order.SplitBetweenPersons);
			Assert.AreEqual(3, order.Guests.Count);
			Assert.AreEqual(3, order.EstimatedGuestsCount);
			Assert.AreEqual("Петр Сергеевич", order.Guests[0].Name);
			Assert.AreEqual(FirstGuestName, order.Guests[1].Name);
			Assert.AreEqual("Vip гость", order.Guests[2].Name);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliverySplitBetweenPersons(true, order);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.IsTrue(order.SplitBetweenPersons);
			Assert.AreEqual(3, order.Guests.Count);
			Assert.AreEqual(3, order.EstimatedGuestsCount);
			Assert.AreEqual("Петр Сергеевич", order.Guests[0].Name);
			Assert.AreEqual(FirstGuestName, order.Guests[1].Name);
			Assert.AreEqual("Vip гость", order.Guests[2].Name);

			// The same edit session records a second change and is submitted again, this time
			// switching the flag off. The guests must again be unchanged.
			editSession.ChangeDeliverySplitBetweenPersons(false, order);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.IsFalse(order.SplitBetweenPersons);
			Assert.AreEqual(3, order.Guests.Count);
			Assert.AreEqual(3, order.EstimatedGuestsCount);
			Assert.AreEqual("Петр Сергеевич", order.Guests[0].Name);
			Assert.AreEqual(FirstGuestName, order.Guests[1].Name);
			Assert.AreEqual("Vip гость", order.Guests[2].Name);
		}

		/// <summary>
		/// The marketing source is found by name with Single, so exactly one source with that name
		/// must exist in the environment. A new order has none; after the change the reloaded order
		/// must reference the chosen source.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeDeliveryMarketingSource()
		{
			IMarketingSource marketingSource = this.operationService.GetMarketingSources().Single(m => m.Name == "Internet");
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order =
				this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.IsNull(order.MarketingSource);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeDeliveryMarketingSource(order, marketingSource);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.AreEqual(marketingSource, order.MarketingSource);
		}

		/// <summary>
		/// A 20-character origin name is accepted. The test below with 21 characters is expected to
		/// fail, so the two tests bracket the length limit.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeOrderOriginName()
		{
			String originName = Rand.GetRandomStringLatin1(20);
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.IsNull(order.OriginName);

			IEditSession editSession = this.operationService.CreateEditSession();
			editSession.ChangeOrderOriginName(originName, order);
			this.operationService.SubmitChanges(this.adminCredentials, editSession);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.AreEqual(originName, order.OriginName);
		}

		/// <summary>
		/// Once an origin name has been set and saved, a second change through the service's
		/// ChangeOrderOriginName is expected to throw InvalidOperationException. The origin name
		/// can therefore be set only once.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeOrderOriginNameTwice()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.IsNull(deliveryOrder.OriginName);
			IEditSession deliveryOrderEditSession = this.operationService.CreateEditSession();
			// The delivery order is held in an IOrderStub variable, and that variable is what the
			// session's ChangeOrderOriginName receives.
			IOrderStub deliveryOrderStub = deliveryOrder;

			deliveryOrderEditSession.ChangeOrderOriginName("deliveryClub", deliveryOrderStub);
			this.operationService.SubmitChanges(this.adminCredentials, deliveryOrderEditSession);
			deliveryOrder = this.operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.AreEqual("deliveryClub", deliveryOrder.OriginName);
			Assert.Throws<InvalidOperationException>(() => this.operationService.ChangeOrderOriginName(Rand.GetRandomStringLatin1(10),deliveryOrder, this.adminCredentials));

		}

		/// <summary>
		/// 21 characters is one more than the length accepted above. ArgumentException is expected
		/// from the service call itself, which takes credentials and needs no separate submit.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeOrderOriginName_OriginNameLenghtIsMoreThanMax()
		{
			String originName = Rand.GetRandomStringLatin1(21);
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.IsNull(deliveryOrder.OriginName);

			Assert.Throws<ArgumentException>(() => this.operationService.ChangeOrderOriginName(originName, deliveryOrder, this.adminCredentials));
		}

		/// <summary>
		/// A null origin name is expected to raise ArgumentNullException from the same service
		/// call.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeOrderOriginName_OriginNameLenghtIsNull()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.IsNull(deliveryOrder.OriginName);

			Assert.Throws<ArgumentNullException>(() => this.operationService.ChangeOrderOriginName(null, deliveryOrder, this.adminCredentials));
		}

		/// <summary>
		/// Raising the estimate from 2 to 5 changes only EstimatedGuestsCount. The real guest list
		/// stays at 2, so the two values are kept separately.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeEstimatedOrderGuestsCount()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder order =
				this.CreateDeliveryOrder(true, number, true, true, client, 2, new List<String> { null, null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.AreEqual(2, order.Guests.Count);
			Assert.AreEqual(2, order.EstimatedGuestsCount);

			this.operationService.ChangeEstimatedOrderGuestsCount(5, order, this.adminCredentials);

			order = this.operationService.GetDeliveryOrderById(order.Id);
			Assert.AreEqual(2, order.Guests.Count);
			Assert.AreEqual(5, order.EstimatedGuestsCount);
		}

		/// <summary>
		/// Lowering the estimate to 1 while the order holds 2 real guests is expected to be
		/// rejected. The estimate cannot go below the actual guest count.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void ChangeEstimatedOrderGuestsCount_ReduceGuestsCount()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder = this.CreateDeliveryOrder(true, number, true, true, client, 2, new List<String> { null, null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.AreEqual(2, deliveryOrder.Guests.Count);
			Assert.AreEqual(2, deliveryOrder.EstimatedGuestsCount);

			Assert.Throws<ConstraintViolationException>(() => this.operationService.ChangeEstimatedOrderGuestsCount(1, deliveryOrder, this.adminCredentials));
		}

		/// <summary>
		/// The cancel cause is found by name with Single. Cancelling a fresh delivery that is still
		/// WaitingForCook, with three guests, is expected to be rejected with
		/// ConstraintViolationException.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CancelDelivery()
		{
			IDeliveryCancelCause cancelCause = this.operationService.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder =
				this.CreateDeliveryOrder(true, number, true, true, client, 3, new List<String> { null, null, null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingForCook, deliveryOrder.DeliveryStatus);
			Assert.AreEqual(3, deliveryOrder.EstimatedGuestsCount);
			Assert.Throws<ConstraintViolationException>(() => this.operationService.CancelNewDelivery(this.adminCredentials, deliveryOrder, cancelCause));
		}

		/// <summary>
		/// Prints every item of the new order and reloads it, so the object passed to the cancel
		/// call carries the printed state. The cancel is still expected to be rejected.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CancelDelivery_PrintedItems()
		{
			IDeliveryCancelCause cancelCause = this.operationService.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder =
				this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingForCook, deliveryOrder.DeliveryStatus);
			this.operationService.PrintOrderItems(this.adminCredentials, deliveryOrder, deliveryOrder.Items);
			// The reloaded object carries the state after printing; the one from creation was
			// fetched before the print.
			deliveryOrder = this.operationService.GetDeliveryOrderById(deliveryOrder.Id);
			Assert.Throws<ConstraintViolationException>(() => this.operationService.CancelNewDelivery(this.adminCredentials, deliveryOrder, cancelCause));
		}

		/// <summary>
		/// Prints the single item, then deletes it as a printed item without write-off, using the
		/// environment's removal type and a random comment. Cancelling is still expected to fail.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CancelDelivery_DeletedPrintedItems()
		{
			String cancelComment = Rand.GetRandomStringLatin1(10);
			IRemovalType removalType = this.operationService.GetRemovalTypeById(EnvironmentSpecificValues.WithoutWritingOffTypeId);
			IDeliveryCancelCause cancelCause = this.operationService.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");

			Int32 number = OperationsWithDeliveries.deliveryNumber++;

			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder =
				this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingForCook, deliveryOrder.DeliveryStatus);

			this.operationService.PrintOrderItems(this.adminCredentials, deliveryOrder, deliveryOrder.Items);

			deliveryOrder = this.operationService.GetDeliveryOrderById(deliveryOrder.Id);

			IEditSession session = this.operationService.CreateEditSession();
			// DeletePrintedOrderItem gets the reloaded order because the item must already be
			// printed. First picks the only item the helper added.
			session.DeletePrintedOrderItem(cancelComment, WriteoffOptions.WithoutWriteoff(removalType), deliveryOrder, deliveryOrder.Items.First());
			this.operationService.SubmitChanges(this.adminCredentials, session);

			// The order is reloaded inline so the cancel sees the deletion.
			Assert.Throws<ConstraintViolationException>(() => this.operationService.CancelNewDelivery(this.adminCredentials, this.operationService.GetDeliveryOrderById(deliveryOrder.Id), cancelCause));
		}

		/// <summary>
		/// Adds an external cash payment of 100, the same amount the creation tests expect as the
		/// result sum, and then expects cancellation to be rejected.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CancelDelivery_DeliveryWithPayment()
		{
			IPaymentType paymentType = this.operationService.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			IDeliveryCancelCause cancelCause = this.operationService.GetDeliveryCancelCauses().Single(c => c.Name == "Отказ клиента");
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder =
				this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);
			Assert.AreEqual(DeliveryStatus.WaitingForCook, deliveryOrder.DeliveryStatus);

			this.operationService.AddExternalPaymentItem(100M, true, null, paymentType, deliveryOrder, this.adminCredentials);

			Assert.Throws<ConstraintViolationException>(() => this.operationService.CancelNewDelivery(this.adminCredentials, this.operationService.GetDeliveryOrderById(deliveryOrder.Id), cancelCause));
		}

		/// <summary>
		/// Deleting a newly created delivery order through DeleteOrder is expected to raise
		/// EntityUsingException.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void DeleteDeleveryOrder()
		{
			Int32 number = OperationsWithDeliveries.deliveryNumber++;
			IClient client = this.operationService.GetClientById(EnvironmentSpecificValues.TrofimovId);
			IDeliveryOrder deliveryOrder =
				this.CreateDeliveryOrder(true, number, true, true, client, 1, new List<String> { null }, OrderServiceType.DeliveryByCourier, true, this.adminCredentials);

			Assert.Throws<EntityUsingException>(() => this.operationService.DeleteOrder(this.adminCredentials, deliveryOrder));
		}

		/// <summary>
		/// Fed by ValidStrings. Each TestCaseData supplies fourteen strings in parameter order, so
		/// every field is tested with one kind of characters per case. Unlike the helper, this test
		/// creates a new client and the order in one edit session and checks that every value comes
		/// back unchanged.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific), TestCaseSource(nameof(ValidStrings))]
		public void CreateDelivery_FillAllFields(
			String strHouse,
			String strBuilding,
			String strFlat,
			String strEntrance,
			String strFloor,
			String strDoorphone,
			String strAdditionalInfo,
			String strIndex,
			String strName,
			String strSurname,
			String strClientComment,
			String strEmail,
			String strComment,
			String strProblem)
		{
			const String phoneNumber = "+71112227980";
			// Last picks the final courier order type, the same rule the helper uses, so both
			// paths create orders of the same type.
			IOrderType deliveryOrderType = this.operationService.GetOrderTypes().Last(t => t.OrderServiceType == OrderServiceType.DeliveryByCourier);
			List<IOrderGuestItemStub> guests = new List<IOrderGuestItemStub>();
			IProduct product = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);
			// The delivery operator is the last user in the list, as in the helper.
			IUser deliveryOperator = this.operationService.GetUsers().Last();
			// Birth date 18 years before now. The full value, time included, is compared after
			// submit.
			DateTime bDate = DateTime.Now.AddYears(-18);

			PhoneDto phone = new PhoneDto
			{
				PhoneValue = phoneNumber,
				IsMain = true
			};

			AddressDto addressDto = new AddressDto
			{
				StreetId		= EnvironmentSpecificValues.BolshayaKrasnayaStreetId,
				House			= strHouse,
				Building		= strBuilding,
				Flat			= strFlat,
				Entrance		= strEntrance,
				Floor			= strFloor,
				Doorphone		= strDoorphone,
				AdditionalInfo	= strAdditionalInfo,
				Index			= strIndex
			};
			// All stubs below belong to this one session, and nothing is stored until
			// SubmitChanges. That is why the client stub can serve as the order's client before
			// the client exists.
			IEditSession session = this.operationService.CreateEditSession();

			// A fresh Guid as the client id, the case's name and a list holding the main phone.
			// The other arguments are null apart from the timestamp.
			INewClientStub client = session.CreateClient(
				Guid.NewGuid(),
				strName,
				new List<PhoneDto> { phone },
				null,
				DateTime.Now,
				null,
				null);

			// This overload takes no ids and no cooking delay, unlike the helper's call. It
			// receives the shared counter's current value as the delivery number without advancing
			// it.
			INewDeliveryOrderStub order = session.CreateDeliveryOrder(
				deliveryNumber,
				DateTime.Now,
				phone.PhoneValue,
				addressDto,
				DateTime.Now.AddHours(1),
				deliveryOrderType,
				client,
				deliveryOperator);

			// Client and order changes are recorded against the new stubs after they are created,
			// since the stubs must exist before they can be changed.
			session.ChangeClientSurname(strSurname, client);
			session.ChangeClientComment(strClientComment, client);
			session.ChangeClientEmails(new List<EmailDto> {new EmailDto {EmailValue = strEmail}}, client);
			session.ChangeClientBirthDate(bDate, client);
			session.ChangeDeliveryComment(strComment, order);
			// The problem flag is set in the same session as its comment, and both are asserted
			// below.
			session.ChangeDeliveryProblemStatus(true, order);
			session.ChangeDeliveryProblemComment(strProblem, order);
			// One guest with a null name is added; guests.Last() below is this guest and receives
			// the single product item.
			guests.Add(session.AddOrderGuest(null, order));

			session.AddOrderProductItem(
				1,
				product,
				order,
				guests.Last());

			IEditSessionResult result = this.operationService.SubmitChanges(
				this.adminCredentials,
				session);

			// result.Get maps the session stub to the stored order, so the asserts read what the
			// server saved rather than the DTOs.
			IDeliveryOrder createdOrder = result.Get(order);
			Assert.AreEqual(strName, createdOrder.Client.Name);
			Assert.AreEqual(strSurname, createdOrder.Client.Surname);
			Assert.AreEqual(strClientComment, createdOrder.Client.Comment);
			Assert.AreEqual(strEmail, createdOrder.Client.Emails.Single().Value); // NOTE работает только с одним адресом
			Assert.AreEqual(bDate, createdOrder.Client.BirthDate);
			// The street name is compared with a literal, so this relies on the environment's
			// street id resolving to that name.
			Assert.AreEqual("Большая Красная", createdOrder.Address.Street.Name);
			Assert.AreEqual(strHouse, createdOrder.Address.House);
			Assert.AreEqual(strBuilding, createdOrder.Address.Building);
			Assert.AreEqual(strFlat, createdOrder.Address.Flat);
			Assert.AreEqual(strEntrance, createdOrder.Address.Entrance);
			Assert.AreEqual(strFloor, createdOrder.Address.Floor);
			Assert.AreEqual(strDoorphone, createdOrder.Address.Doorphone);
			Assert.AreEqual(strAdditionalInfo, createdOrder.Address.AdditionalInfo);
			Assert.AreEqual(strIndex, createdOrder.Address.Index);
			Assert.AreEqual(strComment, createdOrder.Comment);
			Assert.IsTrue(createdOrder.HasProblem);
			Assert.AreEqual(strProblem, createdOrder.ProblemComment);
		}

		/// <summary>
		/// Each yield produces one test case of fourteen strings in parameter order: house,
		/// building, flat, entrance, floor, doorphone, additional info, index, name, surname,
		/// client comment, email, delivery comment and problem comment. NUnit builds the cases when
		/// it loads the tests, so the random values differ from run to run.
		/// </summary>
		private static IEnumerable ValidStrings()
		{
			// Random Latin-1 strings sized for each field: 10 for the short address parts and the
			// index, 500 for additional info and both comments, 60 for name, surname and email,
			// and 1000 for the problem comment.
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

			// The same lengths, with strings made only of digits.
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

			// The same lengths, with strings from the framework's surrogate symbol generator.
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

			// This and the next three cases put one short fixed string of punctuation and symbols
			// in every field, including quotes, backslash and brackets, to check that each is
			// stored as given.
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

		/// <summary>
		/// Builds an otherwise valid order from live reference data: the last active street, the
		/// last region if any, and the last user. It then makes two creation attempts, each with
		/// one of the two Guid identifiers set to Guid.Empty, and expects
		/// ArgumentOutOfRangeException from both.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateDeliveryWithEmptyGuid()
		{
			IEditSession session = this.operationService.CreateEditSession();
			IStreet street = this.operationService.GetActiveStreets().Last();
			// LastOrDefault returns null when there are no regions; the address below then carries
			// Guid.Empty as RegionId.
			IRegion region = this.operationService.GetRegions().LastOrDefault();
			IUser deliveryOperator = this.operationService.GetUsers().Last();

			PhoneDto phone = new PhoneDto
			{
				PhoneValue = "+79874563210",
				IsMain = true
			};

			AddressDto address = new AddressDto
			{
				StreetId = street.Id,
				RegionId = region == null ? Guid.Empty : region.Id,
				House = "125A",
				Building = "1/2",
				Flat = "149"
			};

			IOrderType orderType = this.operationService.GetOrderTypes().Last(type => type.OrderServiceType == OrderServiceType.DeliveryByCourier);

			DateTime deliveryCreateTimestamp = DateTime.Now;
			INewClientStub client = session.CreateClient(Guid.NewGuid(), "Jenny", new List<PhoneDto> { phone }, null, deliveryCreateTimestamp, null, null);
			DateTime expectedDeliverTime = deliveryCreateTimestamp.AddHours(1);
			TimeSpan deliveryCookingDelayTime = TimeSpan.FromMinutes(60);

			deliveryNumber++;
			// Each lambda holds both the stub creation and the submit, so the assertion passes
			// whether the empty id is rejected when it is recorded or when the session is
			// submitted.
			Assert.Throws<ArgumentOutOfRangeException>(() =>
			{
				session.CreateDeliveryOrder(Guid.Empty, Guid.NewGuid(), 1149, deliveryCreateTimestamp, phone.PhoneValue, address,
					expectedDeliverTime, orderType, client, deliveryOperator, deliveryCookingDelayTime);
				this.operationService.SubmitChanges(adminCredentials, session);
			});

			// Second case: the first id is valid and the second is Guid.Empty, the slot the helper
			// empties when hasDeliveryId is false. It reuses the session from the first attempt.
			Assert.Throws<ArgumentOutOfRangeException>(() =>
			{
				session.CreateDeliveryOrder(Guid.NewGuid(), Guid.Empty, 1149, deliveryCreateTimestamp, phone.PhoneValue, address,
					expectedDeliverTime, orderType, client, deliveryOperator, deliveryCookingDelayTime);
				this.operationService.SubmitChanges(adminCredentials, session);
			});
		}

		/// <summary>
		/// A street created with Guid.Empty as its id is expected to throw
		/// ArgumentOutOfRangeException. The city is taken from the first existing street so only
		/// the id is invalid.
		/// </summary>
		[Test, Category(TestCategory.EnvironmentSpecific)]
		public void CreateStreetWithEmptyGuid()
		{
			Assert.Throws<ArgumentOutOfRangeException>(() => this.operationService.CreateStreet(Guid.Empty, "name", this.operationService.GetAllStreets().First().City, adminCredentials));
		}

		/// <summary>
		/// Shared builder used by most tests. Each bool turns one input on or off: delivery id
		/// (Guid.Empty when false), phone (a PhoneDto with a null value when false), address (null
		/// when false) and delivery operator (null when false). A null orderType passes a null
		/// order type instead of looking one up. It submits the session with the given credentials
		/// and returns the stored order, so any validation exception reaches the caller's
		/// Assert.Throws.
		/// </summary>
		private IDeliveryOrder CreateDeliveryOrder(bool hasDeliveryId, int? number, bool hasPhone, bool hasAddress,
			IClientStub client, int guestsCount, IList<String> guestsNames, OrderServiceType? orderType, bool hasDeliveryOperator,
			ICredentials credentials)
		{
			DateTime createDateTime = DateTime.Now;
			// The phone DTO is always created. When hasPhone is false only its value is null, and
			// that value is what gets passed on.
			PhoneDto phone = hasPhone
				? new PhoneDto
					{
						//NOTE для доставки требуется валидный телефон
						PhoneValue = "+71112227979",
						IsMain = true
					}
				: new PhoneDto
				{
					PhoneValue = null,
					IsMain = true
				};
			// The default address has a different house and flat from the one
			// ChangeDeliveryAddress sets, so a successful change shows up on reload.
			AddressDto address = hasAddress
				? new AddressDto
				{
					StreetId = EnvironmentSpecificValues.BolshayaKrasnayaStreetId, 
					RegionId = Guid.Empty,
					House = "79",
					Flat = "13"
				}
				: null;
			// Expected deliver time is creation time plus one hour.
			// ChangeDeliveryExpectedDeliverTime asserts this offset.
			DateTime expectedDeliverTime = createDateTime.AddHours(1);
			// When several order types share the service type, Last picks the final one. Last
			// throws if none match, which fails the test before any order is created.
			IOrderType deliveryOrderType = orderType == null ? null : this.operationService.GetOrderTypes().Last(t => t.OrderServiceType == orderType);
			// The cooking delay is fixed at 60 minutes for every order this helper creates.
			TimeSpan deliveryCookingDelayTime = TimeSpan.FromMinutes(60);
			IUser deliveryOperator = hasDeliveryOperator ? this.operationService.GetUsers().Last() : null;

			List<IOrderGuestItemStub> orderGuestPersons = new List<IOrderGuestItemStub>();
			IProduct product = this.operationService.GetProductById(EnvironmentSpecificValues.SausageId);

			IEditSession session = this.operationService.CreateEditSession();
			// The first Guid is always new; only the second depends on hasDeliveryId.
			INewDeliveryOrderStub order = session.CreateDeliveryOrder(Guid.NewGuid(), hasDeliveryId ? Guid.NewGuid() : Guid.Empty, number, createDateTime,
				phone.PhoneValue, address, expectedDeliverTime, deliveryOrderType, client, deliveryOperator, deliveryCookingDelayTime);
			// guestsNames must hold at least guestsCount entries; with guestsCount 0 the list is
			// never read. Example: count 3 with names {A, null, B} adds three guests in that
			// order.
			for(int i = 0; i < guestsCount; ++i) 
				orderGuestPersons.Add(session.AddOrderGuest(guestsNames[i], order));

			// The single item of quantity 1 goes to the last guest added. With no guests no item
			// is added, and the order stays empty.
			if (guestsCount != 0)
				session.AddOrderProductItem(1M, product, order, orderGuestPersons.Last());

			// Get maps the new-order stub to the stored IDeliveryOrder in the submit result.
			return this.operationService.SubmitChanges(credentials, session).Get(order);
		}
	}
}
