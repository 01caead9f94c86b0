/*
 * Exercises the reserve and banquet operations of IOperationService: creating reserves and
 * banquets from tables or orders, binding, starting, cancelling, reopening, activating, printing,
 * and editing comments, times, guests, durations and tables. Each test builds its own fixtures
 * through the private helpers at the bottom, which submit edit sessions for a fresh order with two
 * guests or a fresh client, and pick tables from named restaurant sections. Negative tests wrap
 * only the failing call in Assert.Throws and name the exception the service should raise:
 * ConstraintViolationException for state rules, ArgumentException or ArgumentOutOfRangeException
 * for bad input, and PermissionDeniedException for rights. The service and credential fields
 * filled in SetUp are shared by every test and helper.
 */
using NUnit.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Front.Api.Data.Assortment;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Front.Api.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using IClient = Brarovo.Front.Api.Data.Brd.IClient;
using IParty = Brarovo.Front.Api.Data.Brd.IReserve;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    /// <summary>
    /// Автотесты для операций, которые связаны с Банкетами и Резервами.
    /// </summary>
    [TestFixture]
    public sealed class OperationsWithBanquetsAndReserves : TestFixtureBase
    {
        /// <summary>
        /// Assigned in SetUp. Every test and helper goes through this one service for the operation
        /// under test, for its setup and for reading results back.
        /// </summary>
        private IOperationService operationService;

        /// <summary>
        /// Filled by PIN in SetUp. The admin credentials drive most setup steps and the calls that
        /// should succeed. The waiter credentials are used only to provoke
        /// PermissionDeniedException. The manager credentials drive the tests on tables that
        /// already hold an order.
        /// </summary>
        private ICredentials adminCredentials;
        private ICredentials waiterCredentials;
        private ICredentials managerCredentials;

        /// <summary>
        /// Start times meant to lie in the past. They are evaluated once, when the class is
        /// initialized. By the time a test runs, the first is already earlier than the current time
        /// and the second is one millisecond earlier still. The three tests named LessThanNow
        /// expect ConstraintViolationException for both.
        /// </summary>
        private static readonly DateTime[] TimeValues =
        {
            DateTime.Now,
            (DateTime.Now - TimeSpan.FromMilliseconds(1))
        };

        /// <summary>
        /// Durations fed to ChangeReserveDuration_InvalidDuration, each expected to be rejected
        /// with ArgumentOutOfRangeException: 14 minutes, 24 hours, and 4 hours plus 13 seconds. The
        /// only accepted duration tried in this file is 125 minutes, in
        /// ChangeReserveDuration_ValidDuration.
        /// </summary>
        private static readonly TimeSpan[] ReserveDurationValues =
        {
            TimeSpan.FromMinutes(14),
            TimeSpan.FromHours(24),
            TimeSpan.FromHours(4) + TimeSpan.FromSeconds(13)
        };

        /// <summary>
        /// Comments expected to be rejected by ChangeReserveComment: a generated string requested
        /// with length 256, a single space and the empty string. The property yields lazily, so the
        /// random string is produced when NUnit enumerates the source.
        /// </summary>
        private static IEnumerable<string> InvalidComments
        {
            get
            {
                yield return Rand.GetRandomStringLatin1(256);
                // A lone space is listed apart from the padded entries in ValidComments. Text
                // surrounded by spaces is expected to pass, while whitespace alone is expected to
                // fail.
                yield return " ";
                yield return "";
            }
        }

        /// <summary>
        /// Comments expected to be accepted: a single character, plain text, text with five leading
        /// or trailing spaces, and a generated string requested with length 250, just under the 256
        /// used in InvalidComments.
        /// </summary>
        private static IEnumerable<string> ValidComments
        {
            get
            {
                yield return ".";
                yield return "TestComment";
                yield return "     Comment";
                yield return "Comment     ";
                yield return Rand.GetRandomStringLatin1(250);
            }
        }

        /// <summary>
        /// Each case supplies, in order, the client name, client surname, client comment and
        /// reserve comment for CreateBanquet_FillAllFields. The first three cases vary the
        /// character set at lengths 60, 60, 500 and 250. The last four repeat one fixed string of
        /// punctuation and symbols in all four positions, so each group of special characters is
        /// checked on every field.
        /// </summary>
        private static IEnumerable ValidStrings()
        {
            yield return new TestCaseData(Rand.GetRandomStringLatin1(60), Rand.GetRandomStringLatin1(60),
                Rand.GetRandomStringLatin1(500), Rand.GetRandomStringLatin1(250));
            yield return new TestCaseData(Rand.GetRandomStringNumber(60), Rand.GetRandomStringNumber(60),
                Rand.GetRandomStringNumber(500), Rand.GetRandomStringNumber(250));
            yield return new TestCaseData(Rand.GetRandomStringSurrogateSymbols(60), Rand.GetRandomStringSurrogateSymbols(60),
                Rand.GetRandomStringSurrogateSymbols(500), Rand.GetRandomStringSurrogateSymbols(250));
            yield return new TestCaseData("\" .'!?-,*@", "\" .'!?-,*@", "\" .'!?-,*@", "\" .'!?-,*@");
            yield return new TestCaseData("(){}[]<>;~", "(){}[]<>;~", "(){}[]<>;~", "(){}[]<>;~");
            yield return new TestCaseData("\\/`#№$%^:&", "\\/`#№$%^:&", "\\/`#№$%^:&", "\\/`#№$%^:&");
            yield return new TestCaseData("_+=|", "_+=|", "_+=|", "_+=|");
        }

        /// <summary>
        /// Resolves the service and signs in three users by PIN, storing the results in the fields
        /// above. The tests read these fields directly, so they depend on this having run first.
        /// </summary>
        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            // The tests rely on the credentials from "777" having full rights, and on those from
            // "111" lacking the rights to create or start banquets.
            adminCredentials = operationService.AuthenticateByPin("777");
            waiterCredentials = operationService.AuthenticateByPin("111");
            managerCredentials = operationService.AuthenticateByPin("444");
        }

        #region CreateBanquet(est, c, o, ?a)

        /// <summary>
        /// Builds a banquet from an order holding two guests. It checks that the new banquet is in
        /// New status, that its guest count matches the order's EstimatedGuestsCount, and that it
        /// sits on the order's first table.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateBanquet()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            var estimatedStartTime = DateTime.Now + TimeSpan.FromHours(3);
            // The order is reloaded by id instead of passing the object returned by CreateOrder,
            // so CreateBanquet receives the order as the service currently holds it.
            var banquetCreated = operationService.CreateBanquet(estimatedStartTime, client, operationService.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(banquetCreated.Status, ReserveStatus.New);
            Assert.AreEqual(banquetCreated.GuestsCount, operationService.GetOrderById(order.Id).EstimatedGuestsCount);
            Assert.AreEqual(banquetCreated.Tables.First(), order.Tables.First());
        }

        /// <summary>
        /// The order and client are created with admin credentials so that setup succeeds. Only the
        /// CreateBanquet call uses the waiter's credentials, and that call alone must raise
        /// PermissionDeniedException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateBanquet_UserDoesNotHavePermission()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);

            Assert.Throws<PermissionDeniedException>(() => operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(3),
                client,
                operationService.GetOrderById(order.Id),
                waiterCredentials));
        }

        /// <summary>
        /// Runs once per TimeValues entry. Both entries are already in the past when the test
        /// executes, so creation must fail with ConstraintViolationException rather than schedule a
        /// banquet.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(TimeValues))]
        public void CreateBanquet_EstimatedStartTimeIsLessThanNow(DateTime estimatedStartTime)
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            // проверяем, что выбрасывает banquetCreated, если задано estimatedStartTime, которое меньше чем текущее
            Assert.Throws<ConstraintViolationException>(() => operationService.CreateBanquet(
                estimatedStartTime,
                client,
                operationService.GetOrderById(order.Id),
                adminCredentials));
        }

        /// <summary>
        /// The whole sequence sits inside one Assert.Throws, so the test passes if any of the three
        /// calls raises ConstraintViolationException. In case (1, 2) the order is set to one
        /// estimated guest, the banquet is created from it, and the reserve is then asked to hold
        /// two guests. Case (2, 1) is the reverse and lowers the reserve below the order.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase(1, 2)]
        [TestCase(2, 1)]
        public void CreateBanquet_DifferentGuestCounts(int orderGuestCount, int reserveGuestCount)
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);

            Assert.Throws<ConstraintViolationException>(() =>
            {
                // Reloading the order after this change hands the updated guest count to
                // CreateBanquet.
                operationService.ChangeEstimatedOrderGuestsCount(orderGuestCount, operationService.GetOrderById(order.Id), adminCredentials);
                var banquetCreated = operationService.CreateBanquet(
                    DateTime.Now + TimeSpan.FromHours(3),
                    client,
                    operationService.GetOrderById(order.Id),
                    adminCredentials);
                operationService.ChangeReserveGuestsCount(reserveGuestCount, banquetCreated, adminCredentials);
            });
        }

        /// <summary>
        /// A banquet may not be made from an order that already has printed items. One item is
        /// added and printed first. Only the CreateBanquet call is inside Assert.Throws, so the
        /// adding and printing steps must succeed.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateBanquet_OrderWithPrintedItems()
        {
            var order = CreateOrder(adminCredentials);
            // The first of the two guests that CreateOrder adds receives the item.
            var guestItem = order.Guests.First();
            var client = CreateClient(adminCredentials);

            // The product is looked up by an id stored in EnvironmentSpecificValues, so this test
            // works only where that product exists. The returned item is the one PrintOrderItems
            // prints below.
            var orderProductItem = operationService.AddOrderProductItem(1, operationService.GetProductById(EnvironmentSpecificValues.BaguetteId),
                operationService.GetOrderById(order.Id), guestItem, null, adminCredentials);
            // Printing takes the reloaded order and an array holding just the item added above.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id), new[] {orderProductItem});

            Assert.Throws<ConstraintViolationException>(() => operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(2),
                client,
                operationService.GetOrderById(order.Id),
                adminCredentials));
        }

        #endregion

        #region StartBanquet(b, u, ?a)

        /// <summary>
        /// The happy path. A banquet is made from an order and started by the admin user with admin
        /// credentials. The banquet is then read back by id and must have moved to Started.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            var banquetCreated = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(2), client, operationService.GetOrderById(order.Id), adminCredentials);
            operationService.StartBanquet(banquetCreated, operationService.GetUser(adminCredentials), adminCredentials);

            Assert.AreEqual(operationService.GetReserveById(banquetCreated.Id).Status, ReserveStatus.Started);
        }

        /// <summary>
        /// The user argument is the admin's user object while the credentials are the waiter's. The
        /// expected refusal is therefore tied to the credentials making the call, not to the user
        /// named as starting the banquet.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet_UserDoesNotHavePermission()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            var banquet = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(2), client, operationService.GetOrderById(order.Id), adminCredentials);
            Assert.Throws<PermissionDeniedException>(() => operationService.StartBanquet(banquet, operationService.GetUser(adminCredentials), waiterCredentials));
        }

        /// <summary>
        /// A plain reserve made with CreateReserve is passed to StartBanquet, and starting must be
        /// refused because it is not a banquet.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet_BanquetIsReserve()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(2), client, table, adminCredentials);
            Assert.Throws<ConstraintViolationException>(() => operationService.StartBanquet(reserve, operationService.GetUser(adminCredentials), adminCredentials));
        }

        /// <summary>
        /// Here the banquet is created on a table instead of from an order, so it has no order
        /// attached, and StartBanquet must fail with ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet_OrderIdIsNull()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var banquet = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(2), client, table, adminCredentials);
            Assert.Throws<ConstraintViolationException>(() => operationService.StartBanquet(banquet, operationService.GetUser(adminCredentials), adminCredentials));
        }


        /// <summary>
        /// The banquet is cancelled first, which leaves it outside New status before StartBanquet
        /// is called.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet_StatusIsNotNew()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            var banquet = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(2), client, order, adminCredentials);
            operationService.CancelReserve(adminCredentials, banquet, ReserveCancelReason.UserCancel);
            Assert.Throws<ConstraintViolationException>(() => operationService.StartBanquet(banquet, operationService.GetUser(adminCredentials), adminCredentials));
        }

        #endregion

        #region PrintBanquetPreliminaryCheque(u, b)
        /// <summary>
        /// Starting the banquet moves it out of New. Passing the reloaded banquet gives
        /// PrintBanquet the Started status written by StartBanquet.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintBanquetPreliminaryCheque_BanquetIsnNotInNewStatus()
        {
            var client = CreateClient(adminCredentials);
            var order = CreateOrder(adminCredentials);

            var banquetCreated = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(2), client, order, adminCredentials);
            operationService.StartBanquet(banquetCreated, operationService.GetUser(adminCredentials), adminCredentials);

            // выбрасывается исключание, если банкет не в нью статусе у user-а есть права на это
            Assert.Throws<ConstraintViolationException>(() => operationService.PrintBanquet(adminCredentials, operationService.GetReserveById(banquetCreated.Id)));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintBanquetPreliminaryCheque_Reserve()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(2), client, table, adminCredentials);

            // выбрасывается исключание, если передана не банкет, а reserve
            Assert.Throws<ConstraintViolationException>(() => operationService.PrintBanquet(adminCredentials, reserve));
        }

        /// <summary>
        /// Created from a table, this banquet has no order, which is what the assertion below
        /// relies on.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintBanquetPreliminaryCheque_BanquetWithoutOrder()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var banquetReserved = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(2), client, table, adminCredentials);

            // выбрасывается исключание, если у банкета нет Client orders
            Assert.Throws<ConstraintViolationException>(() => operationService.PrintBanquet(adminCredentials, banquetReserved));
        }

        /// <summary>
        /// CreateOrder adds two guests but no items, so the banquet's order is empty and
        /// PrintBanquet must refuse it. Compare PrintBanquetPreliminaryCheque, which adds one item
        /// before creating the banquet.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintBanquetPreliminaryCheque_BanquetIsEmptyOrder()
        {
            var order = CreateOrder(adminCredentials);
            var testClient = CreateClient(adminCredentials);
            var banquet = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), testClient, order, adminCredentials);

            // выбрасывается исключание, если ордер пустой
            Assert.Throws<ConstraintViolationException>(() => operationService.PrintBanquet(adminCredentials, banquet));
        }

        /// <summary>
        /// Printing succeeds when the banquet's order holds an item. The test has no assertion and
        /// passes as long as no exception is thrown.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintBanquetPreliminaryCheque()
        {
            var order = CreateOrder(adminCredentials);
            var guestItem = order.Guests.First();
            var client = CreateClient(adminCredentials);

            // The item is added before the banquet is created, and the order is reloaded for
            // CreateBanquet, so the banquet is built from an order that already contains the item.
            operationService.AddOrderProductItem(1, operationService.GetProductById(EnvironmentSpecificValues.BaguetteId),
                operationService.GetOrderById(order.Id), guestItem, null, adminCredentials);
            var banquetReserved = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client, operationService.GetOrderById(order.Id), adminCredentials);

            operationService.PrintBanquet(adminCredentials, banquetReserved);
        }

        #endregion

        #region Создание и отмена/закрытие резервов и банкетов

        /// <summary>
        /// The table is drawn from any section except "Зал" and "Веранда". The order's own table
        /// comes from "Бар", which stays among the candidates, so the number filter is what forces
        /// a different table number.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserveAndBindOrder_DifferentTableNumbers()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            // The filter is applied to each candidate table. With the != test it drops every table
            // that shares the order's first table number, whichever section that table is in.
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number != order.Tables.First().Number);
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // выбрасывается исключание, если соединяем 2 и более резервов/банкетов с разными номерами столов с ordersDto
            Assert.Throws<ConstraintViolationException>(() => operationService.BindReserveToOrder(reserve, order, adminCredentials));
        }

        /// <summary>
        /// Counterpart of the test above. The table filter keeps only tables whose number equals
        /// the order's first table number, and binding must then succeed without any assertion.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserveAndBindOrder()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number == order.Tables.First().Number);
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            //в этом случае отрабатывает успешно
            operationService.BindReserveToOrder(reserve, order, adminCredentials);
        }

        /// <summary>
        /// The first binding runs outside Assert.Throws and must succeed, so only the second
        /// BindReserveToOrder call, to a different order, is under test.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserveAndBindOrder_ReserveIsBoundToOrder()
        {
            var orderFirst = CreateOrder(adminCredentials);
            var orderSecond = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number == orderFirst.Tables.First().Number);
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.BindReserveToOrder(reserve, orderFirst, adminCredentials);

            //если резерв или банкет уже к чему-то привязан, то выбрасывается исключание
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.BindReserveToOrder(reserve, orderSecond, adminCredentials));
        }

        /// <summary>
        /// Uses the same past start times as the banquet test, applied to CreateReserve on a table.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(TimeValues))]
        public void CreateReserve_EstimatedStartTimeIsLessThanNow(DateTime estimatedStartTime)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();

            Assert.Throws<ConstraintViolationException>(() => operationService.CreateReserve(
                estimatedStartTime,
                client,
                table,
                adminCredentials));
        }

        /// <summary>
        /// Expects ArgumentOutOfRangeException, not ConstraintViolationException, for each
        /// InvalidComments entry.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(InvalidComments))]
        [Ignore("")]
        public void ChangeReserveComment_InvalidComment(string comment)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.ChangeReserveComment(comment, reserve, adminCredentials));
        }

        /// <summary>
        /// Each ValidComments entry must be stored without an exception. The stored text is not
        /// read back here, unlike in CreateBanquet_FillAllFields.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(ValidComments))]
        public void ChangeReserveComment_ValidComment(string comment)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.ChangeReserveComment(comment, reserve, adminCredentials);
        }

        /// <summary>
        /// The test relies on cancelling, even with reason None, to take the reserve out of New
        /// status. Moving its start time afterwards must then be refused.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveEstimatedStartTime_ReserveIsNotInNewStatus()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.None);
            // new TimeSpan(1, 30, 0) is one hour thirty minutes from now, which is still in the
            // future, so the start time itself is not what is being tested.
            Assert.Throws<ConstraintViolationException>(() => operationService.ChangeReserveEstimatedStartTime(DateTime.Now + new TimeSpan(1, 30, 0), reserve, adminCredentials));
        }

        /// <summary>
        /// The reserve itself is valid and three hours ahead. Only the new start time, taken from
        /// TimeValues, is in the past.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(TimeValues))]
        public void ChangeReserveEstimatedStartTime_TimeIsLessThanNow(DateTime estimatedStartTime)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            Assert.Throws<ConstraintViolationException>(() => operationService.ChangeReserveEstimatedStartTime(estimatedStartTime, reserve, adminCredentials));
        }

        /// <summary>
        /// Moves the start time from three hours ahead to 90 minutes ahead, and passes as long as
        /// no exception is thrown.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveEstimatedStartTime()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.ChangeReserveEstimatedStartTime(DateTime.Now + new TimeSpan(1, 30, 0), reserve, adminCredentials);
        }

        /// <summary>
        /// Runs three times, with -1, 0 and 1001 guests, and each run must raise
        /// ArgumentOutOfRangeException. ChangeReserveGuestCount below shows that 13 is accepted.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveGuestCount_NewCountIsMoreThanMaxOrLessThanMin([Values(-1, 0, 1001)] int guestCount)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            Assert.Throws<ArgumentOutOfRangeException>(() =>
                operationService.ChangeReserveGuestsCount(guestCount, reserve, adminCredentials));
        }

        /// <summary>
        /// Sets 13 guests and then reads the reserve back by id, so the check sees the stored value
        /// rather than the object returned at creation.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveGuestCount()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.ChangeReserveGuestsCount(13, reserve, adminCredentials);

            Assert.AreEqual(operationService.GetReserveById(reserve.Id).GuestsCount, 13);
        }

        #endregion

        #region Reserve Duration
        /// <summary>
        /// Runs once per ReserveDurationValues entry, and each must raise
        /// ArgumentOutOfRangeException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(ReserveDurationValues))]
        public void ChangeReserveDuration_InvalidDuration(TimeSpan reserveDuration)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            Assert.Throws<ArgumentOutOfRangeException>(() => operationService.ChangeReserveDuration(reserveDuration, reserve, adminCredentials));
        }

        /// <summary>
        /// 125 minutes, that is two hours and five minutes, is the duration this file treats as
        /// valid. The test passes when no exception is thrown.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveDuration_ValidDuration()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.ChangeReserveDuration(TimeSpan.FromMinutes(125), reserve, adminCredentials);
        }

        #endregion

        #region Change table for reserve

        /// <summary>
        /// The reserve is cancelled with ToAnotherTable before the move, so it is no longer New.
        /// tableSecond is filtered to differ in number from tableFirst, so the requested change
        /// would be a real move.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumber_ReserveIsNotInNewStatus()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var tableSecond = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number != tableFirst.Number);
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, tableFirst, adminCredentials);
            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.ToAnotherTable);
            // проверяем, что если статус резерва не Ню, то выбрасывается исключение
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.ChangeReserveTable(tableSecond, reserve, adminCredentials));
        }

        /// <summary>
        /// The reserve sits on a table numbered like the order's first table, the order gets one
        /// item, and the reserve is bound to the reloaded order. Once the reserve is bound, moving
        /// it to another table must be refused.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumber_ReserveIsBoundToOrder()
        {
            var order = CreateOrder(adminCredentials);
            var guestItem = order.Guests.First();
            var client = CreateClient(adminCredentials);
            var tableFirst = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number == order.Tables.First().Number);
            var tableSecond = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number != tableFirst.Number);
            // MashedPotatoesId comes from EnvironmentSpecificValues, so the product must exist in
            // the target environment. The item is added through the order object from CreateOrder,
            // and the order is reloaded only for the binding.
            operationService.AddOrderProductItem(1, operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId), order, guestItem, null, adminCredentials);
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, tableFirst, adminCredentials);
            operationService.BindReserveToOrder(reserve, operationService.GetOrderById(order.Id), adminCredentials);
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.ChangeReserveTable(tableSecond, reserve, adminCredentials));
        }
        
        /// <summary>
        /// Moves a fresh reserve in New status to a second table with a different number. The test
        /// passes when no exception is thrown.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumber()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var tableSecond = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number != tableFirst.Number);

            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, tableFirst, adminCredentials);
            operationService.ChangeReserveTable(tableSecond, reserve, adminCredentials);
        }

        #endregion

        #region ReserveReminder
        /// <summary>
        /// A new reserve is expected to have ShouldRemind set. Turning it off is confirmed by
        /// reloading the reserve by id after ChangeReserveReminder.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveReminder()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            Assert.AreEqual(operationService.GetReserveById(reserve.Id).ShouldRemind, true);
            operationService.ChangeReserveReminder(false, reserve, adminCredentials);
            Assert.AreEqual(operationService.GetReserveById(reserve.Id).ShouldRemind, false);
        }

        #endregion

        #region ActivateReserve

        /// <summary>
        /// Everything is built inside one edit session: a client stub, a banquet on a table for
        /// that stub, and an ActivateReserve request. Only SubmitChanges is inside Assert.Throws,
        /// so the test needs the session calls to succeed and expects the refusal when the session
        /// is submitted.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ActivateReserve_ReserveIsBanquet()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var editSession = operationService.CreateEditSession();
            // The client exists only as a stub within this session. It gets a new Guid, one main
            // phone, a null fourth argument and the current time.
            INewClientStub client = editSession.CreateClient(
                Guid.NewGuid(),
                "Jonathan",
                new List<PhoneDto> { new PhoneDto { PhoneValue = "+79991112233", IsMain = true } },
                null,
                DateTime.Now);
            var banquet = editSession.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(3),
                client,
                table);
            editSession.ActivateReserve(banquet);
            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, editSession));
        }

        /// <summary>
        /// ActivateReserve returns an order stub for the reserve, and one guest with a generated
        /// name is added to it before submitting. After submission the reserve, read back by id,
        /// must be Closed.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ActivateReserve()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var editSession = operationService.CreateEditSession();
            INewClientStub client = editSession.CreateClient(
                Guid.NewGuid(),
                "Jonathan",
                new List<PhoneDto> { new PhoneDto { PhoneValue = "+79991112233", IsMain = true } },
                null,
                DateTime.Now);
            var reserve = editSession.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3),
                client,
                table);
            var order = editSession.ActivateReserve(reserve);
            editSession.AddOrderGuest(Guid.NewGuid(), Rand.GetRandomStringLatin1(10), order);
            // Get maps the session's reserve stub to the reserve the service created on submit,
            // which is how the test obtains its id.
            IParty reserveCreated = operationService.SubmitChanges(adminCredentials, editSession).Get(reserve);

            Assert.AreEqual(operationService.GetReserveById(reserveCreated.Id).Status, ReserveStatus.Closed);
        }

        #endregion

        #region ReopenReserve

        /// <summary>
        /// A reserve still in New status must be refused by ReopenReserve. The ReopenReserve test
        /// below shows that reopening works after a cancel.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ReopenReserve_ReserveStatusIsNew()
        {

            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);

            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            Assert.Throws<ConstraintViolationException>(() => operationService.ReopenReserve(reserve, adminCredentials));
        }

        /// <summary>
        /// The banquet is cancelled first, so the refusal is not down to a New status but to its
        /// being a banquet.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ReopenReserve_ReserveIsBanquet()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);
            var banquet = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            operationService.CancelReserve(adminCredentials, banquet, ReserveCancelReason.ToAnotherTable);
            Assert.Throws<ConstraintViolationException>(() => operationService.ReopenReserve(banquet, adminCredentials));
        }

        /// <summary>
        /// Cancelling with UserCancel and then reopening must bring the reserve back to New, as
        /// read back by id.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ReopenReserve()
        {

            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);

            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.UserCancel);
            operationService.ReopenReserve(reserve, adminCredentials);

            Assert.AreEqual(operationService.GetReserveById(reserve.Id).Status, ReserveStatus.New);
        }

        #endregion

        #region PrintTableReservedCheque

        /// <summary>
        /// After a cancel the reserve is no longer New, and printing its table-reserved cheque must
        /// fail.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintTableReservedCheque_ReserveIsNotNew()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.ToAnotherTable);

            Assert.Throws<ConstraintViolationException>(() => operationService.PrintTableReservedCheque(adminCredentials, reserve));
        }

        /// <summary>
        /// A fresh reserve in New status can print its cheque. There is no assertion; the call only
        /// has to complete.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintTableReservedCheque()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            operationService.PrintTableReservedCheque(adminCredentials, reserve);
        }

        #endregion

        #region User Working With OrderStubs

        /// <summary>
        /// Each of the four tests in this region works on its own table number in the section
        /// "Зал", from 16 to 19. The table is chosen with Single, which throws unless exactly one
        /// table has that number. Here an order with one guest is submitted on table 16 under
        /// manager credentials, and then a banquet is created on the same table.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateBanquet_TableWithOrder()
        {
            var table = operationService.GetRestaurantSections()
                                .Where(section => section.Name == "Зал")
                                .SelectMany(section => section.Tables).Single(t => t.Number == 16);
            var client = CreateClient(managerCredentials);
            var editSession = operationService.CreateEditSession();
            INewOrderStub order = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, order);
            var orderCreated = operationService.SubmitChanges(managerCredentials, editSession).Get(order);
            // CreateBanquet is given the table, not the submitted order, yet the banquet must end
            // up on the order's first table.
            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(3),
                client,
                table,
                managerCredentials);

            Assert.AreEqual(banquet.Tables.First(), orderCreated.Tables.First());

            // Deleting with admin credentials removes the order this test created on table 16.
            operationService.DeleteOrder(adminCredentials, orderCreated);
        }

        /// <summary>
        /// Table 17 first receives an order with one guest, submitted by the manager. A second
        /// session then opens another order on the same table, with two guests, plus a banquet
        /// built from that order stub.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet_TableWithOrder()
        {
            var table = operationService.GetRestaurantSections()
                                .Where(section => section.Name == "Зал")
                                .SelectMany(section => section.Tables).Single(t => t.Number == 17);
            var client = CreateClient(managerCredentials);
            // The manager's user object is fetched up front for the later StartBanquet call.
            var user = operationService.GetUser(managerCredentials);
            // сценарий создания для stub order
            var editSession = operationService.CreateEditSession();
            INewOrderStub order = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, order);

            IOrder orderSecond = operationService.SubmitChanges(managerCredentials, editSession).Get(order);

            var editSessionTwo = operationService.CreateEditSession();

            INewOrderStub orderTwo = editSessionTwo.CreateOrder(table);
            editSessionTwo.AddOrderGuest(null, orderTwo);
            editSessionTwo.AddOrderGuest(null, orderTwo);

            var banquetStub = editSessionTwo.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(3),
                client,
                orderTwo);
            // Submitting the second session, starting the banquet and deleting the first order all
            // run inside one Assert.Throws. The test passes as soon as any of them raises
            // PermissionDeniedException.
            Assert.Throws<PermissionDeniedException>(() =>
            {
                var banquet = operationService.SubmitChanges(managerCredentials, editSessionTwo).Get(banquetStub);
                operationService.StartBanquet(banquet, user, managerCredentials);
                operationService.DeleteOrder(adminCredentials, orderSecond);
            });
        }

        /// <summary>
        /// Same shape as CreateBanquet_TableWithOrder, but on table 18 and with a plain reserve
        /// stored in a variable named banquet. The reserve must land on the same first table as the
        /// existing order.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserve_TableWithOrder()
        {
            var table = operationService.GetRestaurantSections()
                                .Where(section => section.Name == "Зал")
                                .SelectMany(section => section.Tables).Single(t => t.Number == 18);
            var client = CreateClient(managerCredentials);
            var editSession = operationService.CreateEditSession();
            INewOrderStub order = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, order);
            var orderCreated = operationService.SubmitChanges(managerCredentials, editSession).Get(order);
            var banquet = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3),
                client,
                table,
                managerCredentials);
            Assert.AreEqual(banquet.Tables.First(), orderCreated.Tables.First());

            operationService.DeleteOrder(adminCredentials, orderCreated);
        }

        /// <summary>
        /// Table 19 gets a submitted order first. A second session creates a reserve on that table
        /// and activates it into a new order with one guest. Submitting that session under manager
        /// credentials must raise PermissionDeniedException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ActivateReserve_TableWithOrder()
        {
            var table = operationService.GetRestaurantSections()
                                .Where(section => section.Name == "Зал")
                                .SelectMany(section => section.Tables).Single(t => t.Number == 19);
            var client = CreateClient(managerCredentials);
            var editSession = operationService.CreateEditSession();
            // сценарий создания для stub order
            INewOrderStub order = editSession.CreateOrder(table);
            editSession.AddOrderGuest(null, order);
            operationService.SubmitChanges(managerCredentials, editSession);

            var editSessionTwo = operationService.CreateEditSession();

            INewReserveStub reserve = editSessionTwo.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3),
                client,
                table);

            INewOrderStub orderTwo = editSessionTwo.ActivateReserve(reserve);
            editSessionTwo.AddOrderGuest(null, orderTwo);

            Assert.Throws<PermissionDeniedException>(() =>
            {
                operationService.SubmitChanges(managerCredentials, editSessionTwo);
            });
        }

        #endregion

        #region Multiple tables testing

        /// <summary>
        /// Tables 40 and 41 of the section "Веранда" carry one order with two guests, created from
        /// a list of tables. The banquet made from the reloaded order must list the same tables.
        /// NUnit's AreEqual compares the two collections element by element, so their order
        /// matters.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateBanquet_MultipleTables()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 40);
            var tableSecond = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 41);
            // сценарий создания для stub order
            var editSession = operationService.CreateEditSession();

            INewOrderStub orderNew = editSession.CreateOrder(new List<ITable> { tableFirst, tableSecond }, null);
            editSession.AddOrderGuest(null, orderNew);
            editSession.AddOrderGuest(null, orderNew);
            var orderCreated = operationService.SubmitChanges(adminCredentials, editSession).Get(orderNew);
            var banquetMultipleTables = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3),
                                                                        client, operationService.GetOrderById(orderCreated.Id), adminCredentials);

            Assert.AreEqual(banquetMultipleTables.Tables, orderCreated.Tables);
        }

        /// <summary>
        /// A reserve may span two tables of one section, here 42 and 43. The test passes when
        /// CreateReserve completes.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserve_MultipleTables()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 42);
            var tableSecond = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 43);
            operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(1), client, new List<ITable> { tableFirst, tableSecond }, adminCredentials);
        }

        /// <summary>
        /// A list holding table 44 and null must be rejected with ArgumentException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserve_MultipleTables_OneTableIsNull()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            Assert.Throws<ArgumentException>(() => operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(1), client, new List<ITable> { tableFirst, null }, adminCredentials));
        }

        /// <summary>
        /// The same table object appears twice in the list, and this duplicate must raise
        /// ArgumentException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserve_MultipleTables_DuplicateTable()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            Assert.Throws<ArgumentException>(() => operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(1), client, new List<ITable> { tableFirst, tableFirst }, adminCredentials));
        }

        /// <summary>
        /// One random table from "Веранда" and one from "Зал" are combined. Tables from different
        /// sections may not share a reserve, and the service must signal this with
        /// ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserve_MultipleTables_DifferentSections()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).GetRandom();
            var tableSecond = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Зал")
                .SelectMany(section => section.Tables).GetRandom();
            Assert.Throws<ConstraintViolationException>(() => operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(1), client, new List<ITable> { tableFirst, tableSecond }, adminCredentials));
        }

        /// <summary>
        /// A reserve on tables 42 and 43 is moved to 44 and 45. ChangeReserveTables takes the
        /// complete new list of tables rather than single entries.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumbers_MultipleTables()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 42);
            var tableSecond = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 43);

            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, new List<ITable> { tableFirst, tableSecond }, adminCredentials);

            var tableThird = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            var tableFourth = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 45);
            operationService.ChangeReserveTables(new List<ITable> { tableThird, tableFourth }, reserve, adminCredentials);
        }

        /// <summary>
        /// Keeps table 43 and swaps 42 for 44, so the new list shares one table with the old one,
        /// and that overlap must be accepted. This reserve starts five hours ahead rather than
        /// three.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumbers_MultipleTables_OneTableNumber()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 42);
            var tableSecond = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 43);

            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(5), client, new List<ITable> { tableFirst, tableSecond }, adminCredentials);

            var tableThird = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);

            operationService.ChangeReserveTables(new List<ITable> { tableThird, tableSecond }, reserve, adminCredentials);
        }

        /// <summary>
        /// The reserve on tables 44 and 45 is given a new list of table 44 and null. This must
        /// raise ArgumentException, just as CreateReserve does for the same input.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumbers_MultipleTables_OneTableIsNull()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            var tableSecond = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 45);

            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, new List<ITable> { tableFirst, tableSecond }, adminCredentials);

            Assert.Throws<ArgumentException>(() => operationService.ChangeReserveTables(new List<ITable> { tableFirst, null }, reserve, adminCredentials));
        }

        /// <summary>
        /// Duplicates are refused on change as they are on creation; here the list repeats table
        /// 44.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumbers_MultipleTables_DuplicateTable()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            var tableSecond = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 45);

            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, new List<ITable> { tableFirst, tableSecond }, adminCredentials);

            Assert.Throws<ArgumentException>(() => operationService.ChangeReserveTables(new List<ITable> { tableFirst, tableFirst }, reserve, adminCredentials));
        }

        /// <summary>
        /// Table 44 stays and a random table from "Зал" joins it, mixing two sections. The change
        /// must raise ConstraintViolationException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumbers_MultipleTables_DifferentSections()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            var tableSecond = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 45);

            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, new List<ITable> { tableFirst, tableSecond }, adminCredentials);

            var tableThird = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Зал")
                .SelectMany(section => section.Tables).GetRandom();
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.ChangeReserveTables(new List<ITable> { tableFirst, tableThird }, reserve, adminCredentials));
        }

        #endregion

        /// <summary>
        /// Round-trips every text field shown on a banquet. The client's name, surname and comment
        /// are set in one edit session and submitted; the banquet is then created from a reloaded
        /// order and given its own comment. Each value is read back through GetReserveById and must
        /// match exactly, covering the symbol sets and lengths fed in by ValidStrings.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(ValidStrings))]
        public void CreateBanquet_FillAllFields(string strName, string strSurname, string strClientComment,
            string strComment)
        {
            var phone = new PhoneDto { PhoneValue = "+79991112233", IsMain = true };

            var order = CreateOrder(adminCredentials);

            var editSession = operationService.CreateEditSession();
            INewClientStub client = editSession.CreateClient(
                Guid.NewGuid(),
                strName,
                new List<PhoneDto> { phone, },
                null,
                DateTime.Now);
            // Surname and client comment are set on the stub before submission, so they are stored
            // together with the new client.
            editSession.ChangeClientSurname(strSurname, client);
            editSession.ChangeClientComment(strClientComment, client);
            var clnt = operationService.SubmitChanges(adminCredentials, editSession).Get(client);

            var banquetCreated = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(1),
                                                                clnt, operationService.GetOrderById(order.Id), adminCredentials);

            operationService.ChangeReserveComment(strComment, banquetCreated, adminCredentials);

            Assert.AreEqual(strName, operationService.GetReserveById(banquetCreated.Id).Client.Name);
            Assert.AreEqual(strSurname, operationService.GetReserveById(banquetCreated.Id).Client.Surname);
            Assert.AreEqual(strClientComment, operationService.GetReserveById(banquetCreated.Id).Client.Comment);
            Assert.AreEqual(strComment, operationService.GetReserveById(banquetCreated.Id).Comment);
        }

        /// <summary>
        /// Creates three banquets in turn for the same client on the same table. Each is cancelled
        /// before the next is created, and the test checks that UserCancel, None and ToAnotherTable
        /// are each stored as that banquet's CancelReason.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CancelReserveReason_ReserveIsBanquet()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);

            var banquet = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.CancelReserve(adminCredentials, banquet, ReserveCancelReason.UserCancel);
            // Reloading by id reads the stored CancelReason, since the banquet object from
            // CreateBanquet was obtained before the cancel.
            var banquetCreated = operationService.GetReserveById(banquet.Id);
            Assert.AreEqual(ReserveCancelReason.UserCancel, banquetCreated.CancelReason);

            // The table and client are reused; the previous banquet is already cancelled at this
            // point.
            banquet = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.CancelReserve(adminCredentials, banquet, ReserveCancelReason.None);
            banquetCreated = operationService.GetReserveById(banquet.Id);
            Assert.AreEqual(ReserveCancelReason.None, banquetCreated.CancelReason);

            banquet = operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.CancelReserve(adminCredentials, banquet, ReserveCancelReason.ToAnotherTable);
            banquetCreated = operationService.GetReserveById(banquet.Id);
            Assert.AreEqual(ReserveCancelReason.ToAnotherTable, banquetCreated.CancelReason);
        }

        /// <summary>
        /// The same three reasons as above, applied to plain reserves. Each reserve is reloaded by
        /// id, so CancelReason comes from the stored reserve.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CancelReserveReason()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);

            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.UserCancel);
            var reserveCreated = operationService.GetReserveById(reserve.Id);
            Assert.AreEqual(ReserveCancelReason.UserCancel, reserveCreated.CancelReason);

            reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.None);
            reserveCreated = operationService.GetReserveById(reserve.Id);
            Assert.AreEqual(ReserveCancelReason.None, reserveCreated.CancelReason);

            reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.ToAnotherTable);
            reserveCreated = operationService.GetReserveById(reserve.Id);
            Assert.AreEqual(ReserveCancelReason.ToAnotherTable, reserveCreated.CancelReason);
        }
        // Метод, возвращающий ордер, созданный под пользователем с переданными credentials
        private IOrder CreateOrder(ICredentials credentials)
        {
            // The table is a random one from the section named "Бар", so separate calls may return
            // orders on the same table or on different ones.
            var tableTest = operationService.GetRestaurantSections()
                                .Where(section => section.Name == "Бар")
                                .SelectMany(section => section.Tables).GetRandom();
            var editSession = operationService.CreateEditSession();
            INewOrderStub orderNew = editSession.CreateOrder(tableTest);
            // Two guests are added, and tests that add items use the first of them.
            editSession.AddOrderGuest(null, orderNew);
            editSession.AddOrderGuest(null, orderNew);
            // Nothing reaches the service until SubmitChanges. Get then maps the order stub to the
            // created order, which carries the id and tables the tests use.
            return operationService.SubmitChanges(credentials, editSession).Get(orderNew);
        }

        /// <summary>
        /// Creates a client with a new Guid, two phones of which only the first is main, and the
        /// current time. It submits under the given credentials and returns the created client, so
        /// each call yields a separate client.
        /// </summary>
        private IClient CreateClient(ICredentials credentials)
        {
            var firstPhone = new PhoneDto //needed for client
            {
                PhoneValue = "+79991112233",
                IsMain = true
            };
            var secondPhone = new PhoneDto
            {
                PhoneValue = "+79991114455",
                IsMain = false
            };

            var editSession = operationService.CreateEditSession();
            INewClientStub clientStub = editSession.CreateClient(
                Guid.NewGuid(),
                "Jonathan",
                new List<PhoneDto> { firstPhone, secondPhone },
                null, //card number
                DateTime.Now);

            return operationService.SubmitChanges(credentials, editSession).Get(clientStub);
        }

        /// <summary>
        /// Collects tables from every section whose name is neither "Зал" nor "Веранда", narrows
        /// them by the optional filter, and returns a random one. Random picks therefore stay out
        /// of the two sections that the fixed-number tests address directly.
        /// </summary>
        private ITable GetTableWhichIsNotInTheRoomOrVerandahSection(Func<ITable, bool> tableFilter = null)
        {
            var tables = operationService.GetRestaurantSections()
                                .Where(section => (section.Name != "Зал")
                               && (section.Name != "Веранда"))
                                .SelectMany(section => section.Tables);
            // Without a filter, every table from the remaining sections is a candidate. With a
            // filter, only tables for which it returns true remain; for example, t.Number != 5
            // keeps every table except those numbered 5.
            if (tableFilter != null)
            {
                tables = tables.Where(tableFilter);
            }

            return tables.GetRandom();
        }
    }
}
