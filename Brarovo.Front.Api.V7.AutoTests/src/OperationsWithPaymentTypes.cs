/*
 * Exercises the payment operations of PluginContext.Operations against a live environment whose
 * products, payment types, users and discounts are looked up by ids from
 * EnvironmentSpecificValues. Every test starts from a fresh order made by CreateOrder and may add
 * a product or service for that order's single guest. It then calls AddPaymentItem,
 * AddExternalPaymentItem, DeletePaymentItem, DeleteExternalPaymentItem or PayOrder, and either
 * lets the call complete or asserts the exception type it throws. SetUp fills two credential
 * fields shared by all tests: one for calls that should be permitted, the other where refusal is
 * expected. After a change, later calls get the order read again through GetOrderById rather than
 * the object held from before the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Payments;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V7.AutoTests.Operations {
	/// <summary>
	/// NUnit fixture in which every test carries the EnvironmentSpecific category, since each
	/// depends on ids from EnvironmentSpecificValues resolving to real products, payment types,
	/// discounts and users in the environment under test.
	/// </summary>
	[TestFixture]
	public sealed class OperationsWithPaymentTypes : TestFixtureBase {
		/// <summary>
		/// Sums fed through TestCaseSource to the cash AddPaymentItem test and the processed
		/// AddExternalPaymentItem test. Zero is included, so a zero sum must be accepted, while the
		/// negative-sum tests show that -0.01 and -0.10 are rejected. The field is static because
		/// NUnit reads test case sources without a fixture instance.
		/// </summary>
		private static readonly decimal[] PaymentSums = {
			0, 100m, 123.45m
		};
		/// <summary>
		/// Filled in SetUp and passed to every call expected to be permitted, including the
		/// SubmitChanges inside CreateOrder, so every test in the fixture depends on it.
		/// </summary>
		private ICredentials adminCredentials;
		/// <summary>
		/// Passed only where a test expects refusal: PermissionDeniedException from the payment
		/// item operations, but PaymentActionFailedException from PayOrder.
		/// </summary>
		private ICredentials waiterCredentials;

		/// <summary>
		/// Authenticates both users by PIN through the same Operations object the tests use. Every
		/// test reads adminCredentials, at least through CreateOrder or as a direct argument, so
		/// both fields must be filled before any test body runs.
		/// </summary>
		protected override void SetUp() {
			adminCredentials = PluginContext.Operations.AuthenticateByPin("777");
			waiterCredentials = PluginContext.Operations.AuthenticateByPin("111");
		}

		/// <summary>
		/// First of three null-argument checks for AddPaymentItem. Each passes null for exactly one
		/// of payment type, order or credentials, keeps the other two valid, and expects
		/// ArgumentNullException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_PaymentTypeIsNull() {
			var order = CreateOrder();
			Assert.Throws<ArgumentNullException>(() =>
				PluginContext.Operations.AddPaymentItem(10m, null, null, order, adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_OrderIsNull() {
			// No order is created because the order argument is the null under test; only the
			// payment type is fetched.
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ArgumentNullException>(() =>
				PluginContext.Operations.AddPaymentItem(10m, null, paymentType, null, adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CredentialsAreNull() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ArgumentNullException>(() =>
				PluginContext.Operations.AddPaymentItem(10m, null, paymentType, order, null)
			);
		}

		/// <summary>
		/// The same call that succeeds for cash further down, with a sum of 10, but made with
		/// waiterCredentials. The arguments are all valid, so the only difference is the permission
		/// check, which must raise PermissionDeniedException.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_UserWithoutPermission() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<PermissionDeniedException>(() =>
				PluginContext.Operations.AddPaymentItem(10m, null, paymentType, order, waiterCredentials)
			);
		}

		/// <summary>
		/// Runs once per PaymentSums value on an order that holds no products. A cash item is
		/// expected to be accepted for 0, 100 and 123.45 alike, with no assertion beyond the call
		/// not throwing.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(PaymentSums))]
		public void AddPaymentItem_CashPaymentType(decimal paymentSum) {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			PluginContext.Operations.AddPaymentItem(paymentSum, null, paymentType, order, adminCredentials);
		}

		/// <summary>
		/// -0.01 is the negative value closest to zero at two decimal places. It is expected to be
		/// refused with ConstraintViolationException rather than an argument exception.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_PaymentSumIsNegative() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ConstraintViolationException>(() =>
				PluginContext.Operations.AddPaymentItem(-0.01m, null, paymentType, order, adminCredentials)
			);
		}

		/// <summary>
		/// Two payments on an order holding one sausage: 90.127 in cash and 9.873 with the second
		/// payment type. Together they make exactly 100.000, but each sum has three digits after
		/// the decimal point, and each call is expected to throw ArgumentOutOfRangeException. The
		/// first fails before the second runs, so neither item is added.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[Description("Проверяет ошибку RMS-35072")]
		public void AddPaymentItem_PaymentSumIsIncorrect() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var paymentTypeFirst = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);

			// The product goes on before any payment, and both payment calls below pass the order
			// re-read by Id after this addition.
			PluginContext.Operations.AddOrderProductItem(1, sausage, order, guest, null, adminCredentials);

			Assert.Throws<ArgumentOutOfRangeException>(
				() => PluginContext.Operations.AddPaymentItem(90.127m, null, paymentTypeFirst, PluginContext.Operations.GetOrderById(order.Id), adminCredentials)
			);

			Assert.Throws<ArgumentOutOfRangeException>(
				() => PluginContext.Operations.AddPaymentItem(9.873m, null, paymentTypeSecond, PluginContext.Operations.GetOrderById(order.Id), adminCredentials)
			);
		}

		/// <summary>
		/// A second cash item on the same order is expected to be refused with
		/// ConstraintViolationException. The first call uses the order straight from CreateOrder;
		/// the second uses the re-read order that already carries the first item.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_TwoEqualTypes() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			PluginContext.Operations.AddPaymentItem(100m, null, paymentType, order, adminCredentials);
			Assert.Throws<ConstraintViolationException>(
				() => PluginContext.Operations.AddPaymentItem(100m, null, paymentType, PluginContext.Operations.GetOrderById(order.Id), adminCredentials)
			);
		}

		/// <summary>
		/// Card payment: CardPaymentItemAdditionalData carries the card number string, and an item
		/// of 100 is added after one sandwich is put on the order. The test passes if no exception
		/// is thrown.
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CardPaymentType() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sandwich = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			var additionalData = new CardPaymentItemAdditionalData { CardNumber = "5*123?45" };

			PluginContext.Operations.AddOrderProductItem(1, sandwich, order, guest, null, adminCredentials);

			PluginContext.Operations.AddPaymentItem(100m, additionalData, paymentType, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[Ignore("")]
		[Description("Ошибка RMS-35133 ещё не исправлена")]
		public void AddPaymentItem_CashWithUncombinableType() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sandwich = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentTypeFirst = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.MasterElectronPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sandwich, order, guest, null, adminCredentials);

			PluginContext.Operations.AddPaymentItem(25m, null, paymentTypeFirst, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

			PluginContext.Operations.AddPaymentItem(25m, null, paymentTypeSecond, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[Ignore("")]
		[Description("Ошибка RMS-35133 ещё не исправлена")]
		public void AddPaymentItem_UncombinableTypeWithCash() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sandwich = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentTypeFirst = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.MasterElectronPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sandwich, order, guest, null, adminCredentials);

			PluginContext.Operations.AddPaymentItem(25m, null, paymentTypeSecond, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

			PluginContext.Operations.AddPaymentItem(25m, null, paymentTypeFirst, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_PaymentTypeWithIncrease() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sandwich = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.MaestroPaymentTypeId);
			var increaseType = PluginContext.Operations.GetDiscountTypeById(EnvironmentSpecificValues.IncreaseSixtyId);

			PluginContext.Operations.AddOrderProductItem(1, sandwich, order, guest, null, adminCredentials);
			// Both queued operations below refer to this re-read order, which already includes the
			// sandwich.
			order = PluginContext.Operations.GetOrderById(order.Id);

			// The session methods take no credentials. SubmitChanges applies the session with the
			// admin credentials, so the 100.50 payment and the increase discount are submitted in
			// one call.
			IEditSession editSession = PluginContext.Operations.CreateEditSession();
			editSession.AddPaymentItem(100.50m, null, paymentType, order);
			editSession.AddDiscount(increaseType, order);
			PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

			// Reads the order once more and passes only if at least one of its discounts has the
			// discount type fetched above.
			Assert.IsTrue(PluginContext.Operations.GetOrderById(order.Id).Discounts.Any(d => d.DiscountType == increaseType));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CreditPaymentType() {
			var counteragent = PluginContext.Operations.GetUserById(EnvironmentSpecificValues.SecondSupplierId);
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.SuppliersPaymentTypeId);
			// The counteragent is given to the payment by user id, not as the user object.
			var additionalData = new CreditPaymentItemAdditionalData { CounteragentUserId = counteragent.Id };

			PluginContext.Operations.AddPaymentItem(50.55m, additionalData, paymentType, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CreditPaymentType_NeedAuthorization() {
			var counteragent = PluginContext.Operations.GetUserById(EnvironmentSpecificValues.FirstSupplierId);
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.SuppliersPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData { CounteragentUserId = counteragent.Id };

			Assert.Throws<PaymentTypeConfigurationException>(
				() => PluginContext.Operations.AddPaymentItem(50.55m, additionalData, paymentType, PluginContext.Operations.GetOrderById(order.Id),
					adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CreditPaymentType_IncompatibleCounteragent() {
			var counteragent = PluginContext.Operations.GetUserById(EnvironmentSpecificValues.SecondSupplierId);
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.EmployeesPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData { CounteragentUserId = counteragent.Id };

			Assert.Throws<PaymentTypeConfigurationException>(
				() => PluginContext.Operations.AddPaymentItem(50.55m, additionalData, paymentType, PluginContext.Operations.GetOrderById(order.Id),
					adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CreditPaymentType_NeedAuthorizationByCounteragentCard() {
			var counteragent = PluginContext.Operations.GetUser(adminCredentials);
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sandwich = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.InCreditPaymentTypeId);
			var additionalData = new CreditPaymentItemAdditionalData { CounteragentUserId = counteragent.Id };

			PluginContext.Operations.AddOrderProductItem(7, sandwich, order, guest, null, adminCredentials);

			Assert.Throws<PaymentTypeConfigurationException>(
				() => PluginContext.Operations.AddPaymentItem(50.55m, additionalData, paymentType, PluginContext.Operations.GetOrderById(order.Id),
					adminCredentials)
			);
		}

		/// <summary>
		/// Reason texts expected to be accepted for the write-off payment type: one character,
		/// plain text, text with leading spaces, text with trailing spaces, and a random Latin-1
		/// string.
		/// </summary>
		private static IEnumerable<string> ValidComments() {
			yield return ".";
			yield return "TestComment";
			yield return "     Comment";
			yield return "Comment     ";
			// Rand.GetRandomStringLatin1 is called with 255 here and with 256 in InvalidComments,
			// marking the boundary between accepted and rejected reason text. The characters
			// differ from run to run.
			yield return Rand.GetRandomStringLatin1(255);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(ValidComments))]
		public void AddPaymentItem_WithoutProceedsPaymentType(string reasonText) {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.ForActorsPaymentTypeId);
			var reason = new WriteoffPaymentItemAdditionalData {
				Reason = reasonText
			};

			PluginContext.Operations.AddPaymentItem(100.50m, reason, paymentType, order, adminCredentials);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_WithoutProceedsPaymentType_CommentIsNull() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.ForActorsPaymentTypeId);
			Assert.Throws<ArgumentNullException>(() =>
				PluginContext.Operations.AddPaymentItem(100.50m, null, paymentType, order, adminCredentials)
			);
		}

		/// <summary>
		/// Reason texts expected to be rejected: a random string one character longer than the
		/// longest valid case, a single space, and the empty string. Together with ValidComments
		/// this shows that text with surrounding spaces is accepted but whitespace-only or empty
		/// text is not.
		/// </summary>
		private static IEnumerable<string> InvalidComments() {
			yield return Rand.GetRandomStringLatin1(256);
			yield return " ";
			yield return string.Empty;
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(InvalidComments))]
		public void AddPaymentItem_WithoutProceedsPaymentType_InvalidComment(string reasonText) {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.ForActorsPaymentTypeId);
			var reason = new WriteoffPaymentItemAdditionalData {
				Reason = reasonText
			};
			Assert.Throws<PaymentTypeConfigurationException>(() =>
				PluginContext.Operations.AddPaymentItem(100.50m, reason, paymentType, order, adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_CommentIsNotRequired() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.EmployeesFoodPaymentTypeId);
			var reason = new WriteoffPaymentItemAdditionalData {
				Reason = null
			};

			PluginContext.Operations.AddPaymentItem(100.50m, reason, paymentType, order, adminCredentials);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPaymentItem_DocumentsCirculationPaymentType() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.WriteOffCertificatePaymentTypeId);

			Assert.Throws<EntityUsingException>(() =>
				PluginContext.Operations.AddPaymentItem(50m, null, paymentType, order, adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_PaymentItemIsNull() {
			var order = CreateOrder();
			Assert.Throws<ArgumentNullException>(() =>
				PluginContext.Operations.DeletePaymentItem(null, PluginContext.Operations.GetOrderById(order.Id), adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_OrderIsNull() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			// AddPaymentItem returns the created item, and that returned object is what
			// DeletePaymentItem receives.
			var paymentItem = PluginContext.Operations.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			Assert.Throws<ArgumentNullException>(
				() => PluginContext.Operations.DeletePaymentItem(paymentItem, null, adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_CredentialsAreNull() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = PluginContext.Operations.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			Assert.Throws<ArgumentNullException>(
				() => PluginContext.Operations.DeletePaymentItem(paymentItem, PluginContext.Operations.GetOrderById(order.Id), null)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_UserWithoutPermission() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = PluginContext.Operations.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			Assert.Throws<PermissionDeniedException>(
				() => PluginContext.Operations.DeletePaymentItem(paymentItem, PluginContext.Operations.GetOrderById(order.Id), waiterCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = PluginContext.Operations.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			PluginContext.Operations.DeletePaymentItem(paymentItem, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_PaymentItemIsAlreadyDeleted() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = PluginContext.Operations.AddPaymentItem(100m, null, paymentType, order, adminCredentials);
			PluginContext.Operations.DeletePaymentItem(paymentItem, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

			Assert.Throws<EntityNotFoundException>(
				() => PluginContext.Operations.DeletePaymentItem(paymentItem, PluginContext.Operations.GetOrderById(order.Id), adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[Ignore("")]
		[Description("Проверяет ошибку RMS-35078, которая еще не исправлена")]
		public void DeletePaymentItem_PaymentItemFromOtherOrder() {
			var order = CreateOrder();
			var orderSecond = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = PluginContext.Operations.AddPaymentItem(100m, null, paymentType, order, adminCredentials);

			Assert.Throws<Exception>(
				() => PluginContext.Operations.DeletePaymentItem(paymentItem, orderSecond, adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_PaymentTypeIsNull() {
			var order = CreateOrder();
			Assert.Throws<ArgumentNullException>(() =>
				PluginContext.Operations.AddExternalPaymentItem(
					100m,
					false,
					null,
					null,
					null,
					order,
					adminCredentials
				)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_OrderIsNull() {
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ArgumentNullException>(() =>
				PluginContext.Operations.AddExternalPaymentItem(
					50m,
					true,
					null,
					null,
					paymentType,
					null,
					adminCredentials
				)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_CredentialsAreNull() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<ArgumentNullException>(() =>
				PluginContext.Operations.AddExternalPaymentItem(
					50m,
					false,
					null,
					null,
					paymentType,
					order,
					null
				)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_PaymentSumIsNegative() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			Assert.Throws<ConstraintViolationException>(
				() => PluginContext.Operations.AddExternalPaymentItem(
					-0.10m,
					false,
					null,
					null,
					paymentType,
					order,
					adminCredentials
				)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentIten_UserWithoutPermission() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			Assert.Throws<PermissionDeniedException>(() =>
				PluginContext.Operations.AddExternalPaymentItem(
					50m,
					true,
					null,
					null,
					paymentType,
					order,
					waiterCredentials
				)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(PaymentSums))]
		public void AddExternalPaymentItem(decimal paymentSum) {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeSecond = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			PluginContext.Operations.AddExternalPaymentItem(
				paymentSum,
				true,
				null,
				null,
				paymentType,
				order,
				adminCredentials
			);

			PluginContext.Operations.AddExternalPaymentItem(
				1.23m,
				false,
				null,
				null,
				paymentTypeSecond,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_TwoEqualTypes() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			PluginContext.Operations.AddExternalPaymentItem(
				100m,
				false,
				null,
				null,
				paymentType,
				order,
				adminCredentials
			);
			Assert.Throws<ConstraintViolationException>(
				() => PluginContext.Operations.AddExternalPaymentItem(
					100m,
					true,
					null,
					null,
					paymentType,
					PluginContext.Operations.GetOrderById(order.Id),
					adminCredentials
				)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddExternalPaymentItem_DocumentsCirculationPaymentType() {
			var order = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.WriteOffCertificatePaymentTypeId);

			Assert.Throws<EntityUsingException>(
				() => PluginContext.Operations.AddExternalPaymentItem(
					123.45m,
					true,
					null,
					null,
					paymentType,
					order,
					adminCredentials
				)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[Ignore("")]
		public void AddExternalPaymentItem_OrderIsPaid() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sausage, order, guest, null, adminCredentials);

			PluginContext.Operations.AddExternalPaymentItem(
				100m,
				true,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), null);

			Assert.Throws<ConstraintViolationException>(
				() => PluginContext.Operations.AddExternalPaymentItem(
					100m,
					true,
					null,
					null,
					paymentType,
					PluginContext.Operations.GetOrderById(order.Id),
					adminCredentials
				)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[Ignore("")]
		public void PayOrder_PaymentItemIsProcessed() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sausage, order, guest, null, adminCredentials);

			var paymentItem = PluginContext.Operations.AddExternalPaymentItem(
				100m,
				true,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), null);

			Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).ProcessedPaymentsSum, paymentItem.Sum);
			Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).Status, OrderStatus.Closed);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[Ignore("")]
		public void PayOrder_SeveralPaymentItems() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentTypeFirst = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);
			var paymentTypeSecond = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentTypeThird = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.MaestroPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sausage, order, guest, null, adminCredentials);

			PluginContext.Operations.AddExternalPaymentItem(
				25m,
				true,
				null,
				null,
				paymentTypeFirst,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			PluginContext.Operations.AddExternalPaymentItem(
				50m,
				true,
				null,
				null,
				paymentTypeSecond,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			PluginContext.Operations.AddExternalPaymentItem(
				25m,
				true,
				null,
				null,
				paymentTypeThird,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), null);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_OrderIsPaid() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sausage, order, guest, null, adminCredentials);
			PluginContext.Operations.AddExternalPaymentItem(
				100m,
				true,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			Assert.Throws<PaymentActionFailedException>(
				() => PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), null)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_PaymentItemIsNotProcessed() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sausage, order, guest, null, adminCredentials);
			PluginContext.Operations.AddExternalPaymentItem(
				100m,
				false,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			Assert.Throws<PaymentActionFailedException>(
				() => PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), null)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_PaymentSumIsLargerThanOrderSum() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sandwich = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sandwich, order, guest, null, adminCredentials);
			PluginContext.Operations.AddExternalPaymentItem(
				100m,
				true,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			Assert.Throws<PaymentActionFailedException>(
				() => PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), null)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_PaymentSumIsLessThanOrderSum() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sandwich = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sandwich, order, guest, null, adminCredentials);
			PluginContext.Operations.AddExternalPaymentItem(
				50m,
				true,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			Assert.Throws<PaymentActionFailedException>(
				() => PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), null)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_OrderWithTimePayService() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sandwich = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var service = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.TimePayServiceId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.DinersPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sandwich, order, guest, null, adminCredentials);
			// The time-pay service is added for the same guest after the sandwich, on the re-read
			// order. A processed item of 70 follows.
			PluginContext.Operations.AddOrderServiceItem(
				service,
				PluginContext.Operations.GetOrderById(order.Id),
				guest,
				adminCredentials
			);
			PluginContext.Operations.AddExternalPaymentItem(
				70m,
				true,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			Assert.Throws<PaymentActionFailedException>(
				() => PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), null)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_UserWithoutPermission() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sandwich = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sandwich, order, guest, null, adminCredentials);
			PluginContext.Operations.AddExternalPaymentItem(
				70m,
				true,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			Assert.Throws<PaymentActionFailedException>(
				() => PluginContext.Operations.PayOrder(waiterCredentials, PluginContext.Operations.GetOrderById(order.Id), null)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void PayOrder_OrderIsBanquet() {
			var order = CreateOrder();
			// Changing the estimated guest count alters the order, so it is re-read before a guest
			// is taken. First is used here, while the other tests use Single.
			PluginContext.Operations.ChangeEstimatedOrderGuestsCount(2, order, adminCredentials);
			order = PluginContext.Operations.GetOrderById(order.Id);
			var guest = order.Guests.First();
			var sandwich = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SandwichId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			var item1 = new PhoneDto { PhoneValue = "+79991112233", IsMain = true };
			var item2 = new PhoneDto { PhoneValue = "+79991114455", IsMain = false };

			// The client is created in its own edit session. SubmitChanges returns a result whose
			// Get resolves the new-client stub to the stored IClient that CreateBanquet requires.
			IEditSession editSession = PluginContext.Operations.CreateEditSession();
			// A fresh Guid is generated on every run, so repeated runs do not pass the same client
			// id.
			var newClient = editSession.CreateClient(
				Guid.NewGuid(),
				"Jonathan",
				new List<PhoneDto> { item1, item2 },
				null,
				DateTime.Now
			);
			IClient client = PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(newClient);

			// The banquet is scheduled three hours after the current time, on the re-read order.
			PluginContext.Operations.CreateBanquet(
				DateTime.Now + TimeSpan.FromHours(3),
				client,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			PluginContext.Operations.AddOrderProductItem(1, sandwich, PluginContext.Operations.GetOrderById(order.Id), guest, null, adminCredentials);

			PluginContext.Operations.AddExternalPaymentItem(
				70m,
				true,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			Assert.Throws<PaymentActionFailedException>(
				() => PluginContext.Operations.PayOrder(adminCredentials, PluginContext.Operations.GetOrderById(order.Id), null)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeletePaymentItem_PaymentItemIsExternal() {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sausage, order, guest, null, adminCredentials);
			var paymentItem = PluginContext.Operations.AddExternalPaymentItem(
				100m,
				true,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			Assert.Throws<ConstraintViolationException>(
				() => PluginContext.Operations.DeletePaymentItem(paymentItem, PluginContext.Operations.GetOrderById(order.Id), adminCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteExternalPaymentItem([Values(true, false)] bool isProcessed) {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sausage, order, guest, null, adminCredentials);
			var paymentItem = PluginContext.Operations.AddExternalPaymentItem(
				100m,
				isProcessed,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			PluginContext.Operations.DeleteExternalPaymentItem(paymentItem, PluginContext.Operations.GetOrderById(order.Id), adminCredentials);

			Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).ProcessedPaymentsSum, 0m);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteExternalPaymentItem_UserWithoutPermission([Values(true, false)] bool isProcessed) {
			var order = CreateOrder();
			var guest = order.Guests.Single();
			var sausage = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.SausageId);
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);

			PluginContext.Operations.AddOrderProductItem(1, sausage, order, guest, null, adminCredentials);
			var paymentItem = PluginContext.Operations.AddExternalPaymentItem(
				100m,
				isProcessed,
				null,
				null,
				paymentType,
				PluginContext.Operations.GetOrderById(order.Id),
				adminCredentials
			);

			Assert.Throws<PermissionDeniedException>(
				() => PluginContext.Operations.DeleteExternalPaymentItem(paymentItem, PluginContext.Operations.GetOrderById(order.Id), waiterCredentials)
			);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[Ignore("")]
		[Description("Проверяет ошибку RMS-35078, которая еще не исправлена")]
		public void DeleteExternalPaymentItem_OrderWithoutPaymentItem() {
			var orderFirst = CreateOrder();
			var orderSecond = CreateOrder();
			var paymentType = PluginContext.Operations.GetPaymentTypeById(EnvironmentSpecificValues.CashPaymentTypeId);
			var paymentItem = PluginContext.Operations.AddExternalPaymentItem(
				100m,
				false,
				null,
				null,
				paymentType,
				orderFirst,
				adminCredentials
			);

			PluginContext.Operations.DeleteExternalPaymentItem(paymentItem, orderSecond, adminCredentials);
		}

		/// <summary>
		/// Builds the order every test starts from, using its own edit session and the admin
		/// credentials.
		/// </summary>
		private IOrder CreateOrder() {
			// Takes the restaurant sections of the host terminals group and keeps only those whose
			// Name equals the literal shown. Where and SelectMany are lazy, so sections and tables
			// are enumerated only when GetRandom runs on the pooled tables.
			var sections = PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup()).Where(section => section.Name == "Бар");
			var table = sections.SelectMany(section => section.Tables).GetRandom();
			var editSession = PluginContext.Operations.CreateEditSession();
			// The session's CreateOrder returns a stub rather than an IOrder. One guest is added
			// with a null first argument; tests then call Guests.Single(), which throws unless the
			// order has exactly one guest.
			INewOrderStub newOrder = editSession.CreateOrder(table);
			editSession.AddOrderGuest(null, newOrder);
			// SubmitChanges applies the session with admin credentials, and Get maps the stub to
			// the created IOrder that is returned to the test.
			return PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(newOrder);
		}
	}
}
