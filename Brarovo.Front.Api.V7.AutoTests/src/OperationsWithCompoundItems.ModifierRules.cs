/*
 * These tests build a compound order item in an edit session and submit it with admin credentials.
 * Each one first adds an item stub, then a primary component stub for the same product, then any
 * modifier items, each attached either to the item stub or to the primary component stub. Four
 * tests expect submit to throw: EntityNotFoundException when a modifier is attached at the wrong
 * level, and ConstraintViolationException when modifiers are missing or too many. The last test
 * expects success and checks the saved cost and modifier amounts. Every test reassigns the shared
 * order field from CreateOrder and looks up sizes, groups and modifiers by display name.
 */
using System;
using System.Linq;
using NUnit.Framework;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Exceptions;

namespace Brarovo.Front.Api.V7.AutoTests.Operations {
    public sealed partial class OperationsWithCompoundItems : TestFixtureBase {
        /// <summary>
        /// A modifier from a common group is attached to the primary component stub, the level
        /// where splittable modifiers go in the last test. Submit is expected to reject it.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void AddCompoundOrderItem_CoommonModifierInsteadOfSplittable() {
            order = CreateOrder();
            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = product.Template;
            // Single throws unless exactly one size of the product's scale has this name. The test
            // then fails during setup, before any edit session exists.
            var size = PluginContext.Operations.GetProductScaleSizes(template.Scale).Single(s => s.Name == "Средняя");
            var commonModifier = template.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
            var modifier = commonModifier.Items.Single(m => m.Product.Name == "Тонкое");

            var editSession = PluginContext.Operations.CreateEditSession();
            var orderItemStub = editSession.AddOrderCompoundItem(product, order, guest, size);
            // The returned stub is kept so that it can be passed as the parent of the modifier on
            // the next line.
            var primaryComponentStub = editSession.AddPrimaryComponent(product, order, orderItemStub);
            editSession.AddOrderModifierItem(1, modifier.Product, commonModifier.ProductGroup, order, primaryComponentStub);

            // NUnit's Assert.Throws<T> passes only for exactly this exception type, not a derived
            // one. Any other exception, or none, fails the test.
            Assert.Throws<EntityNotFoundException>(() => { PluginContext.Operations.SubmitChanges(adminCredentials, editSession); });
        }

        /// <summary>
        /// This test is the mirror of the one above. A splittable modifier is attached to the item
        /// stub, the level where common modifiers go in the last test.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void AddCompoundOrderItem_SplittableModifierInsteadOfCommon() {
            order = CreateOrder();
            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = product.Template;
            var size = PluginContext.Operations.GetProductScaleSizes(template.Scale).Single(s => s.Name == "Средняя");
            // Simple modifiers have no product group, so null is passed as the group argument when
            // this one is added.
            var modifier = template.GetSplittableSimpleModifiers(order.PriceCategory).Single(m => m.Product.Name == "Бумажная салфетка");

            var editSession = PluginContext.Operations.CreateEditSession();
            var orderItemStub = editSession.AddOrderCompoundItem(product, order, guest, size);
            editSession.AddPrimaryComponent(product, order, orderItemStub);
            // The parent is orderItemStub, not the primary component. Attaching a splittable
            // modifier at this level is the condition under test.
            editSession.AddOrderModifierItem(1, modifier.Product, null, order, orderItemStub);

            Assert.Throws<EntityNotFoundException>(() => { PluginContext.Operations.SubmitChanges(adminCredentials, editSession); });
        }

        /// <summary>
        /// Only the item and its primary component are added, with no modifiers at all. Submit is
        /// expected to report a ConstraintViolationException.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void AddCompoundOrderItemWithoutRequiredModifiers() {
            order = CreateOrder();
            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = product.Template;
            var size = PluginContext.Operations.GetProductScaleSizes(template.Scale).Single(s => s.Name == "Средняя");

            var editSession = PluginContext.Operations.CreateEditSession();
            var orderItemStub = editSession.AddOrderCompoundItem(product, order, guest, size);
            editSession.AddPrimaryComponent(product, order, orderItemStub);
            Assert.Throws<ConstraintViolationException>(() => { PluginContext.Operations.SubmitChanges(adminCredentials, editSession); });
        }

        /// <summary>
        /// The two group modifiers at amount 1 match the first test's setup, but here they sit at
        /// item level. The extra simple modifier at amount 4 is what the test name marks as over
        /// the maximum.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void AddCompoundOrderItem_ModifiersAmountIsMoreThanMax() {
            order = CreateOrder();
            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = product.Template;
            var size = PluginContext.Operations.GetProductScaleSizes(template.Scale).Single(s => s.Name == "Средняя");
            var commonModifier1 = template.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Тесто");
            var modifier1 = commonModifier1.Items.Single(m => m.Product.Name == "Тонкое");
            var commonModifier2 = template.GetCommonGroupModifiers(order.PriceCategory).Single(m => m.ProductGroup.Name == "Сыр");
            var modifier2 = commonModifier2.Items.Single(m => m.Product.Name == "Стандартный сыр");
            var modifier3 = template.GetCommonSimpleModifiers(order.PriceCategory).Single(m => m.Product.Name == "модификатор из бара");

            var editSession = PluginContext.Operations.CreateEditSession();
            var orderItemStub = editSession.AddOrderCompoundItem(product, order, guest, size);
            editSession.AddPrimaryComponent(product, order, orderItemStub);
            editSession.AddOrderModifierItem(1, modifier1.Product, commonModifier1.ProductGroup, order, orderItemStub);
            editSession.AddOrderModifierItem(1, modifier2.Product, commonModifier2.ProductGroup, order, orderItemStub);
            // Amount 4 with a null group is the only quantity above 1 in this request.
            editSession.AddOrderModifierItem(4, modifier3.Product, null, order, orderItemStub);
            Assert.Throws<ConstraintViolationException>(() => { PluginContext.Operations.SubmitChanges(adminCredentials, editSession); });
        }

        
        /// <summary>
        /// This test adds every modifier whose resolved default amount is positive, then submits.
        /// Common modifiers go under the item stub and splittable ones under the primary component
        /// stub.
        /// </summary>
        [Test, Category("EnvironmentSpecific")]
        public void AddCompoundOrderItemWithDefaultModifiers() {
            order = CreateOrder();
            var guest = order.Guests.Single();
            var product = PluginContext.Operations.GetProductById(EnvironmentSpecificValues.VegetarianPizzaId);
            var template = product.Template;
            var size = PluginContext.Operations.GetProductScaleSizes(template.Scale).Single(s => s.Name == "Средняя");

            var editSession = PluginContext.Operations.CreateEditSession();
            var orderItemStub = editSession.AddOrderCompoundItem(product, order, guest, size);
            var primaryComponentStub = editSession.AddPrimaryComponent(product, order, orderItemStub);

            // These parameters are fetched once and reused for every GetDefaultModifierAmount call
            // below, together with each modifier's own DefaultAmount.
            var templatedParams = PluginContext.Operations.GetTemplatedModifiersParamsByProduct(product);

            //обычные модификаторы группы
            foreach (var grModifier in template.GetCommonGroupModifiers(order.PriceCategory)) {
                
                foreach (var modifier in grModifier.Items) {
                    // For group items the product group is passed along with the product. The
                    // simple-modifier loops below pass null instead.
                    var defaultAmount = GetDefaultModifierAmount(templatedParams, grModifier.ProductGroup, modifier.Product, modifier.DefaultAmount);

                    // Only positive amounts are added, so modifiers whose default resolves to zero
                    // or less are left out of the request entirely.
                    if (defaultAmount > 0) {
                        editSession.AddOrderModifierItem(defaultAmount, modifier.Product, grModifier.ProductGroup, order, orderItemStub);    
                    }
                }
            }

            //обычные простые модификаторы
            foreach (var modifier in template.GetCommonSimpleModifiers(order.PriceCategory)) {
                var defaultAmount = GetDefaultModifierAmount(templatedParams, null, modifier.Product, modifier.DefaultAmount);

                if (defaultAmount > 0) {
                    editSession.AddOrderModifierItem(defaultAmount, modifier.Product, null, order, orderItemStub);    
                }                
            }

            //разделяемые модификаторы группы
            foreach (var grModifier in template.GetSplittableGroupModifiers(order.PriceCategory)) {
                
                foreach (var modifier in grModifier.Items) {
                    var defaultAmount = GetDefaultModifierAmount(templatedParams, grModifier.ProductGroup, modifier.Product, modifier.DefaultAmount);

                    if (defaultAmount > 0) {
                        // The parent here is primaryComponentStub. The two splittable loops differ
                        // from the common loops only in this argument.
                        editSession.AddOrderModifierItem(defaultAmount, modifier.Product, grModifier.ProductGroup, order, primaryComponentStub);    
                    }
                }
            }

            //разделяемые простые модификаторы
            foreach (var modifier in template.GetSplittableSimpleModifiers(order.PriceCategory)) {
                var defaultAmount = GetDefaultModifierAmount(templatedParams, null, modifier.Product, modifier.DefaultAmount);

                if (defaultAmount > 0) {
                    editSession.AddOrderModifierItem(defaultAmount, modifier.Product, null, order, primaryComponentStub);    
                }                
            }

            // The result maps each stub to its saved entity through Get. The assertions below read
            // everything through that mapping.
            var submittedEntities = PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            Assert.AreEqual(product, submittedEntities.Get(primaryComponentStub).Product);
            // The expected cost is compared as an exact decimal and depends on the environment's
            // price data.
            Assert.AreEqual(240m, submittedEntities.Get(primaryComponentStub).Cost);

            // Single fails the test unless exactly one common modifier on the saved item has this
            // name. The next line then checks that it was saved with amount 1.
            Assert.NotNull(submittedEntities.Get(orderItemStub).CommonModifiers.Single(m => m.Product.Name == "Тонкое"));
            Assert.AreEqual(1, submittedEntities.Get(orderItemStub).CommonModifiers.Single(m => m.Product.Name == "Тонкое").Amount);

            Assert.NotNull(submittedEntities.Get(orderItemStub).CommonModifiers.Single(m => m.Product.Name == "Двойной сыр"));
            Assert.AreEqual(1, submittedEntities.Get(orderItemStub).CommonModifiers.Single(m => m.Product.Name == "Двойной сыр").Amount);

            // Splittable modifiers are read from the primary component's Modifiers, matching where
            // the loops attached them.
            Assert.NotNull(submittedEntities.Get(primaryComponentStub).Modifiers.Single(m => m.Product.Name == "Лук"));
            Assert.AreEqual(1, submittedEntities.Get(primaryComponentStub).Modifiers.Single(m => m.Product.Name == "Лук").Amount);

            Assert.NotNull(submittedEntities.Get(primaryComponentStub).Modifiers.Single(m => m.Product.Name == "Маслины"));
            Assert.AreEqual(1, submittedEntities.Get(primaryComponentStub).Modifiers.Single(m => m.Product.Name == "Маслины").Amount);

            Assert.NotNull(submittedEntities.Get(primaryComponentStub).Modifiers.Single(m => m.Product.Name == "Перец болгарский"));
            Assert.AreEqual(1, submittedEntities.Get(primaryComponentStub).Modifiers.Single(m => m.Product.Name == "Перец болгарский").Amount);

            Assert.NotNull(submittedEntities.Get(primaryComponentStub).Modifiers.Single(m => m.Product.Name == "Помидоры"));
            // Помидоры is the only default expected with amount 2. That value comes through
            // GetDefaultModifierAmount, not from a literal in this test.
            Assert.AreEqual(2, submittedEntities.Get(primaryComponentStub).Modifiers.Single(m => m.Product.Name == "Помидоры").Amount);
        }
    }
}
