/*
 * NUnit tests for orders whose item is split between two products, which the tests call a compound
 * item: deleting a modifier from one half, creating a delivery order that holds such an item, and
 * rejecting an empty id in each add call. Each test first builds its objects in an edit session,
 * then calls SubmitChanges once, and only then reads real entities back through the returned
 * result's Get. Most tests start from CreateOrder, which submits a table order with one guest.
 * Product ids and group, size and modifier names must exist in the test environment, which is why
 * every test is in the EnvironmentSpecific category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Extensions;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
	[TestFixture]
	public sealed partial class OperationsWithCompoundItems : TestFixtureBase
	{

		[Test]
		[Category("EnvironmentSpecific")]
		public void DeleteCompoundOrderItemModifier()
		{
			// CreateOrder adds exactly one guest, so Single on the guest list below succeeds only
			// because of that.
			order = CreateOrder();

			var guest = order.Guests.Single();
			var vegetarianPizza = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var meatPizza = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
			var template = vegetarianPizza.Template;
			// Single throws unless the scale has exactly one size with this name, so a missing or
			// duplicated size fails the test during setup rather than in an assertion.
			var size = PluginContext.Operations.GetProductScaleSizes(template.Scale).Single(s => s.Name == "Большая");
			var dough = template.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var thinDough = dough.Items.Single(m => m.Product.Name == "Тонкое");
			var cheese = template.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var standartCheese = cheese.Items.Single(m => m.Product.Name == "Стандартный сыр");
			// The mayonnaise comes from the splittable groups, not the common ones, because it is
			// later attached to one half rather than to the whole item.
			var modifier = template.GetSplittableGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Модификаторы");
			var mayoModifier = modifier.Items.Single(m => m.Product.Name == "Мод. Майонез");
			var vegetarianPizzaPrice = PluginContext.Operations.GetPrice(vegetarianPizza, size, null, DateTime.Today);
			var meatPizzaPrice = PluginContext.Operations.GetPrice(meatPizza, size, null, DateTime.Today);
			// Each half is charged half its own product's price at the chosen size, for example
			// 250 and 300 give 125 + 150 = 275.
			var expectedCost = vegetarianPizzaPrice / 2m + meatPizzaPrice / 2m;
			var editSession = PluginContext.Operations.CreateEditSession();
			var compoundItem = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, size);
			var primaryComponent = editSession.AddPrimaryComponent(vegetarianPizza, order, compoundItem);
			var secondaryComponent = editSession.AddSecondaryComponent(meatPizza, order, compoundItem);
			// Dough and cheese are attached to the compound item itself, so they are read back
			// later as common modifiers.
			editSession.AddOrderModifierItem(1, thinDough.Product, dough.ProductGroup, order, compoundItem);
			editSession.AddOrderModifierItem(1, standartCheese.Product, cheese.ProductGroup, order, compoundItem);
			// The stub is kept because it is the handle needed after submit to find the real
			// modifier to delete.
			var mayoMod = editSession.AddOrderModifierItem(1, mayoModifier.Product, modifier.ProductGroup, order, secondaryComponent);

			// The deletion works on stored entities, so the session must be submitted first; the
			// order is then fetched again by id so the call sees the state that submit produced.
			var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
			PluginContext.Operations.DeleteOrderModifierItem(PluginContext.Operations.GetOrderById(order.Id),
				submittedEntities.Get(secondaryComponent), submittedEntities.Get(mayoMod), adminCredentials);

			// The item is found by the id of the submitted compound item and cast to the compound
			// interface; the cast throws if that item is not compound.
			var updatedItem = (IOrderCompoundItem)PluginContext.Operations.GetOrderById(order.Id).Items.Single(p => p.Id == submittedEntities.Get(compoundItem).Id);
			Assert.AreEqual(vegetarianPizza, updatedItem.PrimaryComponent.Product);
			Assert.AreEqual(meatPizza, updatedItem.SecondaryComponent.Product);
			// The item is read again after the deletion. Dough and cheese costs are added to the
			// component costs, with the modifiers left on the halves, so this passes only while
			// they together equal the half-and-half figure and the mayonnaise is gone.
			Assert.AreEqual(expectedCost, updatedItem.PrimaryComponent.Cost +
									  updatedItem.SecondaryComponent.Cost +
									  updatedItem.CommonModifiers.Sum(m => m.Cost) + updatedItem.PrimaryComponent.Modifiers.Sum(m => m.Cost) + updatedItem.SecondaryComponent.Modifiers.Sum(m => m.Cost));
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void CreateDeliveryWithCompoundOrderItem()
		{
			var street = PluginContext.Operations.GetActiveStreets().Last();
			// Regions may be empty, so the last region can be null and the address then carries
			// Guid.Empty as its region id.
			var region = PluginContext.Operations.GetRegions().LastOrDefault();
			var user = PluginContext.Operations.GetUsers().Last();
			var address = new AddressDto
			{
				StreetId = street.Id,
				RegionId = region == null ? Guid.Empty : region.Id,
				House = "125A",
				Building = "1/2",
				Flat = "149"
			};
			var phone = new PhoneDto { PhoneValue = "+79991112233", IsMain = true };
			// Last throws if no order type has the DeliveryByClient service type, so the
			// environment must define one.
			var orderType = PluginContext.Operations.GetOrderTypes().Last(type => type.OrderServiceType == OrderServiceTypes.DeliveryByClient);
			var date = DateTime.Now;
			var priceCategory = PluginContext.Operations.GetDeliverySection().DefaultPriceCategory;
			var vegetarianPizza = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
			var meatPizza = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
			var template = vegetarianPizza.Template;
			var size = PluginContext.Operations.GetProductScaleSizes(template.Scale).Single(s => s.Name == "Большая");
			var dough = template.GetCommonGroupModifiers(priceCategory).Single(m => m.ProductGroup.Name == "Тесто");
			var thinDough = dough.Items.Single(m => m.Product.Name == "Тонкое");
			var cheese = template.GetCommonGroupModifiers(priceCategory).Single(m => m.ProductGroup.Name == "Сыр");
			var standartCheese = cheese.Items.Single(m => m.Product.Name == "Стандартный сыр");
			var vegetarianPizzaPrice = PluginContext.Operations.GetPrice(vegetarianPizza, size, null, DateTime.Today);
			var meatPizzaPrice = PluginContext.Operations.GetPrice(meatPizza, size, null, DateTime.Today);
			var expectedCost = vegetarianPizzaPrice / 2m + meatPizzaPrice / 2m;
			var editSession = PluginContext.Operations.CreateEditSession();
			// The client is created in the same session as the delivery, so both are stored by the
			// single submit below.
			var client = editSession.CreateClient(Guid.NewGuid(), "Jenny", new List<PhoneDto> { phone }, null, date);
			// Departure is set one hour after the order date taken from DateTime.Now.
			var departureDate = date.AddHours(1);
			var deliveryOrderStub = editSession.CreateDeliveryOrder(1149, date, phone.PhoneValue, address, departureDate, orderType, client, user,
				TimeSpan.FromMinutes(60), false);
			var guestStub = editSession.AddOrderGuest("Alex", deliveryOrderStub);
			var compoundItemStub = editSession.AddOrderCompoundItem(vegetarianPizza, deliveryOrderStub, guestStub, size);
			var primaryComponentStub = editSession.AddPrimaryComponent(vegetarianPizza, deliveryOrderStub, compoundItemStub);
			var secondaryComponentStub = editSession.AddSecondaryComponent(meatPizza, deliveryOrderStub, compoundItemStub);
			// Dough and cheese go on the compound item, not on a component, so the cost check
			// below leaves them out.
			editSession.AddOrderModifierItem(1, thinDough.Product, dough.ProductGroup, deliveryOrderStub, compoundItemStub);
			editSession.AddOrderModifierItem(1, standartCheese.Product, cheese.ProductGroup, deliveryOrderStub, compoundItemStub);

			// One submit stores the client, delivery order, guest, compound item, both components
			// and both modifiers together.
			var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

			Assert.AreEqual(1, submittedEntities.Get(deliveryOrderStub).Guests.Count);
			// The guest stub made for the delivery must come back as the guest of the stored
			// compound item.
			Assert.AreEqual(submittedEntities.Get(guestStub), submittedEntities.Get(compoundItemStub).Guest);
			Assert.AreEqual(vegetarianPizza, submittedEntities.Get(primaryComponentStub).Product);
			Assert.AreEqual(meatPizza, submittedEntities.Get(secondaryComponentStub).Product);
			// Only the two component costs are summed here, so the check holds only while they add
			// up to the half-and-half figure from the prices.
			Assert.AreEqual(expectedCost, submittedEntities.Get(primaryComponentStub).Cost + submittedEntities.Get(secondaryComponentStub).Cost);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddOrderCompoundItemWithEmptyGuid()
		{
			order = CreateOrder();
			var editSession = PluginContext.Operations.CreateEditSession();
			var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.Nds10ProductId);

			// NUnit's Assert.Throws needs exactly this exception type, and because the add call
			// and the submit are both inside the lambda, the test passes whichever of them throws.
			Assert.Throws<ArgumentOutOfRangeException>(() =>
			{
				// This overload takes an explicit id first; Guid.Empty is the value the test
				// expects to be rejected.
				editSession.AddOrderCompoundItem(Guid.Empty, product, order, new NewOrderGuestItemStub(0, 0), null);
				PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
			});
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddOrderModifierItemToCompoundItemWithEmptyGuid()
		{
			order = CreateOrder();
			var editSession = PluginContext.Operations.CreateEditSession();
			var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
			var guest = order.Guests.First();

			Assert.Throws<ArgumentOutOfRangeException>(() =>
			{
				// The compound item is added without an explicit id, so the empty id in the next
				// call is the one being tested.
				var compoundItem = editSession.AddOrderCompoundItem(product, order, guest, null);
				// The order passed here is fetched again by id instead of reusing the field set by
				// CreateOrder.
				editSession.AddOrderModifierItem(Guid.Empty, 1, product, null, PluginContext.Operations.GetOrderById(order.Id), compoundItem);
				PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
			});
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddOrderModifierItemToCompoundItemComponentWithEmptyGuid()
		{
			order = CreateOrder();
			var editSession = PluginContext.Operations.CreateEditSession();
			var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
			var guest = order.Guests.First();

			Assert.Throws<ArgumentOutOfRangeException>(() =>
			{
				var compoundItem = editSession.AddOrderCompoundItem(product, order, guest, null);
				// Both the component and its modifier get Guid.Empty, so the expected exception
				// may come from either call.
				var primaryComponent = editSession.AddPrimaryComponent(Guid.Empty, product, order, compoundItem);
				editSession.AddOrderModifierItem(Guid.Empty, 1, product, null, PluginContext.Operations.GetOrderById(order.Id), primaryComponent);
				PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
			});
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddPrimaryComponentWithEmptyGuid()
		{
			order = CreateOrder();
			var editSession = PluginContext.Operations.CreateEditSession();
			var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.Nds10ProductId);

			Assert.Throws<ArgumentOutOfRangeException>(() =>
			{
				// The guest is given as a new guest stub instead of one of the order's guests.
				var orderCompoundItemStub = editSession.AddOrderCompoundItem(product, order, new NewOrderGuestItemStub(0, 0), null);

				editSession.AddPrimaryComponent(Guid.Empty, product, order, orderCompoundItemStub);
				PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
			});
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AddSecondaryComponentWithEmptyGuid()
		{
			order = CreateOrder();
			var editSession = PluginContext.Operations.CreateEditSession();
			var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.Nds10ProductId);

			Assert.Throws<ArgumentOutOfRangeException>(() =>
			{
				var orderCompoundItemStub = editSession.AddOrderCompoundItem(product, order, new NewOrderGuestItemStub(0, 0), null);

				editSession.AddSecondaryComponent(Guid.Empty, product, order, orderCompoundItemStub);
				PluginContext.Operations.SubmitChanges(adminCredentials, editSession);
			});
		}

		#region Helper Methods
		/// <summary>
		/// Builds and submits a fresh order, so each test using it runs on its own order rather
		/// than reusing one from another test.
		/// </summary>
		private IOrder CreateOrder()
		{
			// Tables are gathered from every section of the host terminal group with this name,
			// and GetRandom picks one of them.
			ITable table = PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup())
				.Where(section => section.Name == "Бар").SelectMany(section => section.Tables).GetRandom();

			IEditSession editSession = PluginContext.Operations.CreateEditSession();
			INewOrderStub orderStub = editSession.CreateOrder(table);
			// The guest is added with a null name; the tests that call Single on the guests depend
			// on this being the only one.
			editSession.AddOrderGuest(null, orderStub);
			// Get maps the stub to the order stored by this submit, which is what the tests keep
			// and read.
			return PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(orderStub);
		}

		private static int GetDefaultModifierAmount(IEnumerable<ITemplatedModifierParams> modifierParams,
										 IProductGroup modifierGroup, IProduct modifier, int generalDefaultAmount)
		{
			// SingleOrDefault throws if more than one entry matches both the group and the
			// product, and returns null if none does.
			return modifierParams.SingleOrDefault(x => Equals(x.ProductGroup, modifierGroup)
													   && Equals(x.Product, modifier))
					?.DefaultAmount ?? generalDefaultAmount;
		}

		/// <summary>
		/// Returns a fixed price for each size name, for example 240 for the middle name.
		/// </summary>
		private static decimal GetVegetarianPizzaPrice(string sizeName)
		{
			switch (sizeName)
			{
				case "Малая":
					return 230;
				case "Средняя":
					return 240;
				case "Большая":
					return 250;
				default:
					// Any other size name, including null, falls through to 0.
					return 0;
			}
		}

		#endregion
	}
}
