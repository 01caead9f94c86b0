/*
 * Runs NUnit tests for compound order items against a live operation service, using
 * environment-specific product ids. Most tests start from CreateOrder, which submits an order on a
 * table from the sections named "Бар" with one guest. They then stage items in an edit session and
 * send them with SubmitChanges. Results are read back through Get on the returned value or through
 * a fresh GetOrderById. Price checks compare the stored costs with half of each pizza's price for
 * the chosen size, and the empty-id tests expect ArgumentOutOfRangeException from the calls inside
 * the asserted lambda.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.Organization;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
    public sealed partial class OperationsWithCompoundItems:TestFixtureBase
    {
        [Test, Category("EnvironmentSpecific")]
        public void DeleteCompoundOrderItemModifier()
        {
            // CreateOrder adds exactly one guest, which is why Single on Guests below succeeds;
            // any other guest count would make it throw.
            order = CreateOrder();
            var guest = order.Guests.Single();
            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var meatPizza = operationService.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            // Single throws if the template's scale has no size with this name or more than one,
            // so the test fails early when the environment's catalogue differs.
            var size = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Большая");
            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var modifierGroupFlatDough = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var modifierGroupStandardCheese = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");
            // The mayonnaise comes from the splittable group list rather than the common one,
            // because it is attached to one half (the secondary component) and not to the whole
            // item.
            var modifiersModifierGroup = operationService.GetSplittableGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Модификаторы");
            var modifierGroupMayo = modifiersModifierGroup.Items.Single(m => m.Product.Name == "Мод. Майонез");
            var vegetarianPizzaPrice = operationService.GetPrice(vegetarianPizza, size, null, DateTime.Today);
            var meatPizzaPrice = operationService.GetPrice(meatPizza, size, null, DateTime.Today);
            // Each half is charged half of its own pizza's price at the same size; for example,
            // prices of 250 and 300 give 125 + 150 = 275.
            var expectedPrice = vegetarianPizzaPrice / 2 + meatPizzaPrice / 2;

            var editSession = operationService.CreateEditSession();
            // The compound item, its two components and the modifiers are staged together in one
            // session and sent in a single SubmitChanges call.
            var compoundItem = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, size, OrderItemCourse.First);
            var primaryComponent = editSession.AddPrimaryComponent(vegetarianPizza, order, compoundItem);
            var secondaryComponent = editSession.AddSecondaryComponent(meatPizza, order, compoundItem);
            // Dough and cheese are attached to the compound item itself, so on the read-back item
            // they appear among CommonModifiers rather than under a component.
            editSession.AddOrderModifierItem(1, modifierGroupFlatDough.Product, doughModifierGroup.ProductGroup, order, compoundItem);
            editSession.AddOrderModifierItem(1, modifierGroupStandardCheese.Product, cheeseModifierGroup.ProductGroup, order, compoundItem);
            var secondaryComponentModifierMayo = editSession.AddOrderModifierItem(1, modifierGroupMayo.Product, modifiersModifierGroup.ProductGroup, order, secondaryComponent);
            // Get on the returned value turns each object staged in this session into its
            // submitted counterpart; the later calls use those, not the staged stubs.
            var submitedEntities = operationService.SubmitChanges(adminCredentials, editSession);
            // The order is read again by id so that the deletion runs against the submitted state,
            // with the secondary half and its mayonnaise modifier taken from the submitted
            // entities.
            operationService.DeleteOrderModifierItem(operationService.GetOrderById(order.Id), submitedEntities.Get(secondaryComponent), submitedEntities.Get(secondaryComponentModifierMayo), adminCredentials);

            // The item is found by the submitted compound item's id in a fresh read of the order
            // and cast to IOrderCompoundItem to reach its components and modifier lists.
            var updatedItem = (IOrderCompoundItem)operationService.GetOrderById(order.Id).Items.Single(p => p.Id == submitedEntities.Get(compoundItem).Id);
            Assert.AreEqual(vegetarianPizza, updatedItem.PrimaryComponent.Product);
            Assert.AreEqual(meatPizza, updatedItem.SecondaryComponent.Product);
            // The item is read again after the deletion and all its modifiers are summed with the
            // two halves, so the sum holds only if the mayonnaise is gone from the secondary half.
            Assert.AreEqual(expectedPrice, updatedItem.PrimaryComponent.Cost + updatedItem.SecondaryComponent.Cost + updatedItem.CommonModifiers.Sum(m => m.Cost) + updatedItem.PrimaryComponent.Modifiers.Sum(m => m.Cost) + updatedItem.SecondaryComponent.Modifiers.Sum(m => m.Cost));
        }

        [Test, Category("EnvironmentSpecific")]
        public void CreateDeliveryWithCompoundOrderItem()
        {
            // Last and LastOrDefault pick whatever entries come last from the service; only the
            // region may be missing, in which case RegionId falls back to Guid.Empty.
            var street = operationService.GetActiveStreets().Last();
            var region = operationService.GetRegions().LastOrDefault();
            var user = operationService.GetUsers().Last();
            var courierInfo = new AddressDto
            {
                StreetId = street.Id,
                RegionId = region == null ? Guid.Empty : region.Id,
                House = "125A",
                Building = "1/2",
                Flat = "149"
            };

            var phone = new PhoneDto
            {
                PhoneValue = "+79991112233",
                IsMain = true
            };
            // Last with a predicate throws when no order type has the DeliveryByCourier service
            // type, so the environment needs at least one such type.
            var orderType = operationService.GetOrderTypes().Last(type => type.OrderServiceType == OrderServiceType.DeliveryByCourier);
            var orderCreated = DateTime.Now;
            // The delivery date is one hour after creation, the same length as the 60-minute span
            // passed to CreateDeliveryOrder below.
            var deliveryDate = orderCreated.AddHours(1);
            var vegetarianPizza = operationService.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var meatPizza = operationService.GetProductById(EnvironmentSpecificValues.MeatPizzaId);
            var compoundItemTemplate = vegetarianPizza.Template;
            var size = operationService.GetProductScaleSizes(compoundItemTemplate.Scale).Single(s => s.Name == "Большая");
            var doughModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Тесто");
            var modifierGroupFlatDough = doughModifierGroup.Items.Single(m => m.Product.Name == "Тонкое");
            var cheeseModifierGroup = operationService.GetCommonGroupModifiersByCompoundItemTemplate(compoundItemTemplate).Single(m => m.ProductGroup.Name == "Сыр");
            var modifierGroupStandardCheese = cheeseModifierGroup.Items.Single(m => m.Product.Name == "Стандартный сыр");
            var vegetarianPizzaPrice = operationService.GetPrice(vegetarianPizza, size, null, DateTime.Today);
            var meatPizzaPrice = operationService.GetPrice(meatPizza, size, null, DateTime.Today);
            var expectedPrice = vegetarianPizzaPrice / 2 + meatPizzaPrice / 2;
            
            // A new id is generated so that each run creates a separate client.
            var guestClient = Guid.NewGuid();

            var editSession = operationService.CreateEditSession();

            // The client is created in the same session as the order and handed to
            // CreateDeliveryOrder, so both are submitted together.
            var client = editSession.CreateClient(guestClient, "Jenny", new List<PhoneDto> { phone }, null, orderCreated);
            // Here order is a local variable, unlike the other tests, which assign the class's
            // order field from CreateOrder.
            var order = editSession.CreateDeliveryOrder(1149, orderCreated,
                 phone.PhoneValue,
                 courierInfo,
                 deliveryDate,
                 orderType,
                 client,
                 user,
                 TimeSpan.FromMinutes(60));

            // The delivery order gets its guest from AddOrderGuest in this session, whereas the
            // restaurant tests reuse the guest that CreateOrder already added.
            var guest = editSession.AddOrderGuest("Alex", order);
            var compoundItem = editSession.AddOrderCompoundItem(vegetarianPizza, order, guest, size, OrderItemCourse.First);
            var primaryComponent = editSession.AddPrimaryComponent(vegetarianPizza, order, compoundItem);
            var secondaryComponent = editSession.AddSecondaryComponent(meatPizza, order, compoundItem);
            editSession.AddOrderModifierItem(1, modifierGroupFlatDough.Product, doughModifierGroup.ProductGroup, order, compoundItem);
            editSession.AddOrderModifierItem(1, modifierGroupStandardCheese.Product, cheeseModifierGroup.ProductGroup, order, compoundItem);

            var submitedEntities = operationService.SubmitChanges(adminCredentials, editSession);

            // These checks read the submitted entities straight from the result of SubmitChanges
            // instead of re-reading the order.
            Assert.AreEqual(1, submitedEntities.Get(order).Guests.Count);
            Assert.AreEqual(submitedEntities.Get(guest), submitedEntities.Get(compoundItem).Guest);
            Assert.AreEqual(vegetarianPizza, submitedEntities.Get(primaryComponent).Product);
            Assert.AreEqual(meatPizza, submitedEntities.Get(secondaryComponent).Product);
            // Only the two component costs are summed here, so the dough and cheese modifiers take
            // no part in this price check.
            Assert.AreEqual(expectedPrice, submitedEntities.Get(primaryComponent).Cost + submitedEntities.Get(secondaryComponent).Cost);
        }

        [Test, Category("EnvironmentSpecific")]
        public void AddOrderCompoundItemWithEmptyGuid()
        {
            order = CreateOrder();
            var editSession = operationService.CreateEditSession();
            var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);

            // The staging call and SubmitChanges sit inside one lambda, so the test passes
            // whichever of the two throws ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                {
                    // This overload takes an explicit id as its first argument, and Guid.Empty
                    // there is the value the test expects to be rejected.
                    editSession.AddOrderCompoundItem(Guid.Empty, product, order, new NewOrderGuestItemStub(0, 0));
                    operationService.SubmitChanges(adminCredentials, editSession);
                });
        }

        [Test, Category("EnvironmentSpecific")]
        public void AddOrderModifierItemToCompoundItemWithEmptyGuid()
        {
            order = CreateOrder();
            var editSession = operationService.CreateEditSession();
            var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
            var guest = order.Guests.First();

            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                {
                    // The compound item itself gets no explicit id; only the modifier below is
                    // given Guid.Empty.
                    var compoundItem = editSession.AddOrderCompoundItem(product, order, guest);

                    // The modifier is staged against a fresh read of the order, while its parent
                    // is the compound item staged in this session.
                    editSession.AddOrderModifierItem(Guid.Empty, 1, product, order: operationService.GetOrderById(order.Id),
                                                     parent: compoundItem);
                    operationService.SubmitChanges(adminCredentials, editSession);
                });
        }

        [Test, Category("EnvironmentSpecific")]
        public void AddOrderModifierItemToCompoundItemComponentWithEmptyGuid()
        {
            order = CreateOrder();
            var editSession = operationService.CreateEditSession();
            var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);
            var guest = order.Guests.First();

            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                {
                    var compoundItem = editSession.AddOrderCompoundItem(product, order, guest);
                    // Both the primary component and its modifier are given Guid.Empty, so either
                    // one could be the call that triggers the exception.
                    var primaryComponent = editSession.AddPrimaryComponent(Guid.Empty, product, order, compoundItem);

                    editSession.AddOrderModifierItem(Guid.Empty, 1, product, order: operationService.GetOrderById(order.Id),
                                                     parent: primaryComponent);
                    operationService.SubmitChanges(adminCredentials, editSession);
                });
        }

        [Test, Category("EnvironmentSpecific")]
        public void AddPrimaryComponentWithEmptyGuid()
        {
            order = CreateOrder();
            var editSession = operationService.CreateEditSession();
            var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);

            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                {
                    // This test uses a guest stub instead of the order's existing guest, as the
                    // compound-item empty-id test above does.
                    var compoundItem = editSession.AddOrderCompoundItem(product, order, new NewOrderGuestItemStub(0,0));

                    editSession.AddPrimaryComponent(Guid.Empty, product, order, compoundItem);
                    operationService.SubmitChanges(adminCredentials, editSession);
                });
        }

        [Test, Category("EnvironmentSpecific")]
        public void AddSecondaryComponentWithEmptyGuid()
        {
            order = CreateOrder();
            var editSession = operationService.CreateEditSession();
            var product = operationService.GetProductById(EnvironmentSpecificValues.Nds10ProductId);

            Assert.Throws<ArgumentOutOfRangeException>(
                () =>
                {
                    var compoundItem = editSession.AddOrderCompoundItem(product, order, new NewOrderGuestItemStub(0, 0));

                    // The test mirrors the primary-component test and differs only in which
                    // component receives Guid.Empty.
                    editSession.AddSecondaryComponent(Guid.Empty, product, order, compoundItem);
                    operationService.SubmitChanges(adminCredentials, editSession);
                });
        }
        
        /// <summary>
        /// Submits a new restaurant order with one guest from its own edit session and returns the
        /// submitted order, so each test starts from a saved order.
        /// </summary>
        private IOrder CreateOrder()
        {
            // The table is picked by Rand.GetRandom from all tables of every section named "Бар";
            // an environment without such a section leaves it an empty set.
            var table = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Бар").SelectMany(section => section.Tables));
            var editSession = operationService.CreateEditSession();
            var restaurantOrder = editSession.CreateOrder(table);
            // AddOrderGuest gets only the order stub, so all its other arguments take their
            // defaults.
            editSession.AddOrderGuest(orderStub: restaurantOrder);
            // Get maps the staged order to the entity the service saved, which is what the tests
            // then read guests and ids from.
            return operationService.SubmitChanges(adminCredentials, editSession).Get(restaurantOrder);
        }

        /// <summary>
        /// Looks up the per-template params for this exact group and modifier pair and falls back
        /// to generalDefaultAmount when none exists; for example, with no match and a general
        /// default of 1, it returns 1. SingleOrDefault throws if two entries match the same pair.
        /// </summary>
        private static int GetDefaultModifierAmount(IEnumerable<ITemplatedModifierParams> modifierParams, IProductGroup modifierGroup, IProduct modifier, int generalDefaultAmount)
        {
            var foundModifierParams = modifierParams.SingleOrDefault(x => Equals(x.ProductGroup, modifierGroup) && Equals(x.Product, modifier));

            return foundModifierParams == null ? generalDefaultAmount : foundModifierParams.DefaultAmount;
        }

        /// <summary>
        /// Maps a size name to a fixed price: "Малая" gives 230, "Средняя" 240 and "Большая" 250,
        /// while any other name, including null, falls to the default and gives 0.
        /// </summary>
        private static decimal GetVegetarianPizzaPrice(string sizeName)
        {
            switch(sizeName)
            {
                case "Малая":
                    return 230;
                case "Средняя":
                    return 240;
                case "Большая":
                    return 250;
                default:
                    return 0;
            }
        }
    }
}
