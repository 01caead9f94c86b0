/*
 * Checks how order types are set on orders, both through edit sessions and through the operation
 * service. Each test creates a fresh order at a random bar table with CreateOrder. It then either
 * submits an edit session carrying a SetOrderType call or calls SetOrderType directly. Finally it
 * reads the order back with GetOrderById to check the stored type. The edit-session tests expect
 * an invalid type to be rejected when SubmitChanges runs, not when SetOrderType is recorded.
 */
#nullable enable
using System;
using System.Linq;

using NUnit.Framework;

using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Extensions;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    /// <summary>
    /// Тесты для методов сервиса Data API IOperationService и IEditSession для добавления типа заказа
    /// </summary>
    [TestFixture]
    public sealed class OrderType : TestFixtureBase
    {
        /// <summary>
        /// Filled in SetUp and used by CreateOrder and by every SubmitChanges or direct
        /// SetOrderType call.
        /// </summary>
        private ICredentials adminCredentials;

        protected override void SetUp()
        {
            adminCredentials = PluginContext.Operations.AuthenticateByPin(777.ToString());
        }

        /// <summary>
        /// A newly submitted order is expected to have no type, since CreateOrder never sets one.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void SetOrderType_OrderTypeIsByDefault()
        {
            // Arrange
            var order = this.CreateOrder();

            // Assert
            Assert.AreEqual(order.OrderType, null);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void SetOrderType_OrderTypeIsNull()
        {
            // Arrange
            var order = this.CreateOrder();
            var editSession = PluginContext.Operations.CreateEditSession();
            // Recording null in the session is expected not to throw; the ArgumentNullException is
            // expected only from SubmitChanges.
            editSession.SetOrderType(null, order);

            // Assert
            Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void SetOrderType_OrderTypeIsCommon()
        {
            // Arrange
            var order = this.CreateOrder();
            var orderTypeCommon = PluginContext.Operations.GetOrderTypeById(EnvironmentSpecificValues.CommonOrderTypeId);
            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.SetOrderType(orderTypeCommon, order);

            // Act
            PluginContext.Operations.SubmitChanges(adminCredentials, editSession);

            // Assert
            Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).OrderType.Name, "Обычный заказ");
            // Both the name and the service type are checked, so the type read back must be the
            // common one and not merely one with the same name.
            Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).OrderType.OrderServiceType, OrderServiceTypes.Common);
        }

        /// <summary>
        /// Sets the common type directly, without an edit session, only when the host restaurant's
        /// OrderTypeFillRequirements is NotRequired. For Open, Issue or Print, the test itself
        /// throws OrderWithoutTypeException before reaching the asserts.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void SetOrderType_CheckOrderTypeFillRequirements()
        {
            // Arrange
            var restaurant = PluginContext.Operations.GetHostRestaurant();
            var orderTypeCommon = PluginContext.Operations.GetOrderTypeById(EnvironmentSpecificValues.CommonOrderTypeId);
            var order = this.CreateOrder();

            // Act
            switch (restaurant.OrderTypeFillRequirements)
            {
                case OrderTypeFillRequirements.NotRequired:
                    PluginContext.Operations.SetOrderType(orderTypeCommon, order, adminCredentials);
                    break;
                case OrderTypeFillRequirements.Open:
                    throw new OrderWithoutTypeException(order.Id);
                case OrderTypeFillRequirements.Issue:
                    throw new OrderWithoutTypeException(order.Id);
                case OrderTypeFillRequirements.Print:
                    throw new OrderWithoutTypeException(order.Id);
            }

            // Assert
            Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).OrderType.Name, "Обычный заказ");
            Assert.AreEqual(PluginContext.Operations.GetOrderById(order.Id).OrderType.OrderServiceType, OrderServiceTypes.Common);
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void SetOrderType_OrderTypeForDeliveryOrders()
        {
            // Arrange
            var order = this.CreateOrder();
            // Any order type whose service type is not Common counts as a delivery type here. One
            // is picked at random, and submitting it for this bar-table order must fail with
            // ConstraintViolationException.
            var orderTypesForDelivery = PluginContext.Operations.GetOrderTypes().Where(type => type.OrderServiceType != OrderServiceTypes.Common);
            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.SetOrderType(Rand.GetRandom(orderTypesForDelivery), order);

            // Assert
            Assert.Throws<ConstraintViolationException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Reads the type at DeletedOrderTypeId by id and expects SubmitChanges to reject it with
        /// EntityUsingException.
        /// </summary>
        [Description("Воспроизводит ошибку RMS-34817")]
        [Test]
        [Category("EnvironmentSpecific")]
        public void SetOrderType_OrderTypeIsDeleted()
        {
            // Arrange
            var barOrder = this.CreateOrder();
            var orderTypeDeleted = PluginContext.Operations.GetOrderTypeById(EnvironmentSpecificValues.DeletedOrderTypeId);
            var editSession = PluginContext.Operations.CreateEditSession();
            editSession.SetOrderType(orderTypeDeleted, barOrder);

            // Assert
            Assert.Throws<EntityUsingException>(() => PluginContext.Operations.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// Same steps as the helper in the served-orders tests, but it always submits with
        /// adminCredentials: a random table from sections named "Бар", one guest, one submit.
        /// </summary>
        private IOrder CreateOrder()
        {
            var barTable = Rand.GetRandom(PluginContext.Operations.GetTerminalsGroupRestaurantSections(PluginContext.Operations.GetHostTerminalsGroup())
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));
            var editSession = PluginContext.Operations.CreateEditSession();
            var newOrder = editSession.CreateOrder(barTable);
            editSession.AddOrderGuest(null, newOrder);
            return PluginContext.Operations.SubmitChanges(adminCredentials, editSession).Get(newOrder);
        }
    }
}
