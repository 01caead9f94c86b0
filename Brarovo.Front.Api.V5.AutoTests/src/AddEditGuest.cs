/*
 * Exercises the operation service's guest operations on orders: adding guests with or without a
 * name or id, renaming them and deleting them, each against a new order. SetUp resolves the
 * service and signs in by PIN; every test then passes those credentials to each call that takes
 * them. CreateOrder opens an edit session on a random table from sections whose Name is "Бар",
 * adds one unnamed guest and submits it, so each order starts with exactly one guest. Later calls
 * often pass a freshly fetched order rather than the CreateOrder instance, so the service works on
 * the order's current guests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	[TestFixture]
	public sealed class AddEditGuest : TestFixtureBase
	{
		/// <summary>
		/// Resolved again in SetUp; every test and CreateOrder goes through this instance.
		/// </summary>
		private IOperationService operationService;
		/// <summary>
		/// Result of AuthenticateByPin in SetUp; passed as the credentials to every add, rename,
		/// delete and submit call below.
		/// </summary>
		private ICredentials adminCredentials;

		#region Overrides of TestFixtureBase

		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
			adminCredentials = operationService.AuthenticateByPin("777");
		}

		#endregion

		#region " AddOrderGuest tests "

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddOrderGuest()
		{
			var order = CreateOrder();
			var amountOfGuests = order.Guests.Count;

			// A null name still yields a non-null Name, as the last assert checks, so the service
			// fills in a name itself.
			var addedGuest = operationService.AddOrderGuest(null, order, adminCredentials);
			order = operationService.GetOrderById(order.Id);
			var guests = order.Guests;
			Assert.IsTrue(guests.Contains(addedGuest));
			Assert.AreEqual(amountOfGuests + 1, guests.Count);
			Assert.IsNotNull(addedGuest.Name);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(InvalidGuestNames))]
		public void AddOrderGuest_InvalidName(string guestName)
		{
			var order = CreateOrder();
			// Each case comes from InvalidGuestNames: one character over the maximum length, a
			// single space, or an empty string.
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderGuest(guestName, order, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		[TestCaseSource(nameof(ValidGuestNames))]
		public void AddOrderGuestWithName(string guestName)
		{
			var order = CreateOrder();

			var addedGuest = operationService.AddOrderGuest(guestName, order, adminCredentials);
			// Names come back exactly as given, including leading and trailing spaces.
			Assert.AreEqual(guestName, addedGuest.Name);
		}

		/// <summary>
		/// Проверяет ошибку RMS-32639, 
		/// которая ещё не исправлена
		/// </summary>
		[Test]
		[Category("EnvironmentSpecific")]
		[Ignore("Проверяет ошибку RMS-32639, которая ещё не исправлена")]
		public void AddOrderGuests_AmountIsMoreThanMax()
		{
			var order = CreateOrder();
			// With the guest from CreateOrder, 49 more gives 50 guests, so the add below would be
			// the 51st.
			for (var i = 0; i < 49; i++)
			{
				operationService.AddOrderGuest(null, operationService.GetOrderById(order.Id), adminCredentials);
			}
			Assert.Throws<Exception>(() => operationService.AddOrderGuest(null, operationService.GetOrderById(order.Id), adminCredentials));
		}

		#endregion

		#region " RenameOrderGuest tests "

		[Test]
		[Category("EnvironmentSpecific")]
		public void RenameOrderGuest()
		{
			var guestId = Guid.NewGuid();
			var order = CreateOrder();
			// This overload takes the guest id from the caller, so the test can find the same
			// guest again after renaming.
			var addedGuest = operationService.AddOrderGuest(guestId, "Гость 2", order, adminCredentials);
			
			Assert.AreEqual(guestId, addedGuest.Id);
			Assert.AreEqual("Гость 2", addedGuest.Name);

			operationService.RenameOrderGuest(guestId, "2. Guest №2", operationService.GetOrderById(order.Id), adminCredentials);
			// Single fails if the id is missing or appears twice, so this also checks that the
			// rename kept one guest with that id.
			var renamedGuest = operationService.GetOrderById(order.Id).Guests.Single(g => g.Id == guestId);
			Assert.AreEqual("2. Guest №2", renamedGuest.Name);
		}
		#endregion " RenameOrderGuest tests "

		#region " DeleteOrderGuest tests "

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteOrderGuest()
		{
			var order = CreateOrder();
			var guest =  operationService.AddOrderGuest(null, order, adminCredentials);
			
			operationService.DeleteOrderGuest(operationService.GetOrderById(order.Id), guest, adminCredentials);

			// One guest from CreateOrder plus one added, minus the one deleted, leaves 1.
			Assert.AreEqual(1, operationService.GetOrderById(order.Id).Guests.Count);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteOrderGuest_SingleGuest()
		{
			var order = CreateOrder();
			var guest = order.Guests.Single();
			// The order's only guest, the one added in CreateOrder, cannot be deleted.
			Assert.Throws<ConstraintViolationException>(() => operationService.DeleteOrderGuest(order, guest, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteOrderGuest_GuestWithDished()
		{
			var order = CreateOrder();
			var guest = operationService.AddOrderGuest(null, order, adminCredentials);
			var product = operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId);
			// After a product item is added for the guest, deleting that guest is expected to
			// throw.
			operationService.AddOrderProductItem(1.25m, product, operationService.GetOrderById(order.Id), guest, null, adminCredentials);
			Assert.Throws<ConstraintViolationException>(() => operationService.DeleteOrderGuest(operationService.GetOrderById(order.Id), guest, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteOrderGuest_GuestFromOtherOrder()
		{
			var orderFirst = CreateOrder();
			var orderSecond = CreateOrder();
			var guestFromSecondOrder = operationService.AddOrderGuest(null, orderSecond, adminCredentials);

			// The guest exists, but only in the second order, so deleting it from the first should
			// report it as not found.
			Assert.Throws<EntityNotFoundException>(() => operationService.DeleteOrderGuest(orderFirst, guestFromSecondOrder, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteOrderGuest_LastGuest()
		{
			var order = CreateOrder();
			// 1 guest from CreateOrder plus 5 here and 1 more below makes 7; deleting the newest
			// leaves 6.
			for (int i = 0 ; i < 5 ; i++)
			{
				operationService.AddOrderGuest(null, operationService.GetOrderById(order.Id), adminCredentials);
			}

			var guest = operationService.AddOrderGuest(null, operationService.GetOrderById(order.Id), adminCredentials);
			operationService.DeleteOrderGuest(operationService.GetOrderById(order.Id), guest, adminCredentials);
			Assert.AreEqual(6, operationService.GetOrderById(order.Id).Guests.Count);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteOrderGuest_DeleteGuestTwice()
		{
			var order = CreateOrder();
			var guest = operationService.AddOrderGuest(null, order, adminCredentials);
			operationService.DeleteOrderGuest(operationService.GetOrderById(order.Id), guest, adminCredentials);
			// After the first delete the guest is gone, so a second delete reports it as not
			// found.
			Assert.Throws<EntityNotFoundException>(() => operationService.DeleteOrderGuest(operationService.GetOrderById(order.Id), guest, adminCredentials));
		}

		#endregion " DeleteOrderGuest tests "

		#region " AddOrderGuestWithGuid tests "

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddOrderGuestWithGuid()
		{
			var order = CreateOrder();
			var amountOfGuests = order.Guests.Count;

			var addedGuest = operationService.AddOrderGuest(Guid.NewGuid(), null, order, adminCredentials);
			order = operationService.GetOrderById(order.Id);
			var guests = order.Guests;
			Assert.IsTrue(guests.Contains(addedGuest));
			Assert.AreEqual(amountOfGuests + 1, guests.Count);
			Assert.IsNotNull(addedGuest.Name);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddOrderGuestWithEmptyGuid()
		{
			var order = CreateOrder();
			// Guid.Empty is rejected as an id even with a valid name.
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddOrderGuest(Guid.Empty, "name", order, adminCredentials));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void RenameOrderGuestWithEmptyGuid()
		{
			var order = CreateOrder();
			Assert.Throws<ArgumentOutOfRangeException>(
				() => operationService.AddOrderGuest(Guid.Empty, "name", order, adminCredentials));
		}
		#endregion

		#region " Утилитарные методы "

		private IOrder CreateOrder()
		{
			// GetRandom picks one table from all tables of every section with this name.
			var barTable = Rand.GetRandom(operationService.GetRestaurantSections()
				.Where(section => section.Name == "Бар").SelectMany(section => section.Tables));
			var editSession = operationService.CreateEditSession();
			var newOrderStub = editSession.CreateOrder(barTable);
			// This is the guest that DeleteOrderGuest_SingleGuest reads back with Single.
			editSession.AddOrderGuest(null, newOrderStub);
			// Changes take effect only through SubmitChanges; Get then maps the stub to the
			// submitted order.
			return operationService.SubmitChanges(adminCredentials, editSession).Get(newOrderStub);
		}
 
		private static IEnumerable<string> InvalidGuestNames()
		{
			// One character longer than the limit, the shortest string that should be too long.
			yield return Rand.GetRandomString(CommonConstants.MaxGuestNameLength + 1);
			yield return " ";
			yield return "";
		}

		private static IEnumerable<string> ValidGuestNames()
		{
			yield return "GuestName";
			yield return "Guest Name";
			yield return "1 GuestName";
			yield return "1. GuestName*";
			// Leading and trailing spaces are accepted, while a name made only of spaces is not.
			yield return "   GuestName";
			yield return "GuestName   ";
			// Exactly the maximum length, the longest name that should be accepted.
			yield return Rand.GetRandomStringLatin1(CommonConstants.MaxGuestNameLength);
		} 

		#endregion "Утилитарные методы "
	}
}
