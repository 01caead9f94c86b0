/*
 * Runs NUnit tests against the operation service to check how banquets and table reserves behave:
 * creating them, starting them, printing their cheques, binding them to orders, editing their
 * fields, cancelling and reopening them, and spreading them over several tables. SetUp resolves
 * the service and signs in three users. Every test then builds what it needs through that service,
 * either through direct calls or through an edit session that queues changes until SubmitChanges
 * applies them and maps the session stubs to the real objects. The shared helpers create a bar
 * order, a client with two phones, or a random table outside two named sections.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Data.Assortment;
using Brarovo.Front.Api.V5.Data.Brd;
using Brarovo.Front.Api.V5.Data.DataTransferObjects;
using Brarovo.Front.Api.V5.Data.Orders;
using Brarovo.Front.Api.V5.Data.Organization.Sections;
using Brarovo.Front.Api.V5.Data.Security;
using Brarovo.Front.Api.V5.Editors;
using Brarovo.Front.Api.V5.Editors.Stubs;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Front.Api.V5.Extensions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
    /// <summary>
    /// [API-V5-15] Тестирование функций для работы с резервами и банкетами
    /// </summary>
    [TestFixture]
    public sealed class OperationsWithBanquetsAndReserves : TestFixtureBase
    {
        /// <summary>
        /// Shared by every test and helper. SetUp fills it, so SetUp must run before any test body.
        /// The credential fields below are filled in the same place.
        /// </summary>
        private IOperationService operationService;
        /// <summary>
        /// The tests treat these credentials as the ones that may do everything. The waiter
        /// credentials are the ones expected to get PermissionDeniedException, and the manager
        /// credentials are used for the tests on tables that already have an order.
        /// </summary>
        private ICredentials adminCredentials;
        private ICredentials waiterCredentials;
        private ICredentials managerCredentials;

        /// <summary>
        /// Both values are captured once, when the class is initialized, not when a test runs. By
        /// the time a test uses them, each is at or before the current time, so every case is a
        /// start time in the past.
        /// </summary>
        private static readonly DateTime[] TimeValues =
        {
            DateTime.Now,
            DateTime.Now - TimeSpan.FromMilliseconds(1)
        };

        /// <summary>
        /// The service is expected to reject each of these durations. Fourteen minutes is below
        /// fifteen, 24 hours sits at the upper bound, and 4:00:13 carries thirteen seconds.
        /// </summary>
        private static readonly TimeSpan[] ReserveDurationValues =
        {
            TimeSpan.FromMinutes(14),
            new TimeSpan(24, 0, 0),
            new TimeSpan(4, 0, 13)
        };

        /// <summary>
        /// This is an iterator, so NUnit pulls the values only when it builds the test cases. The
        /// random string is generated at that moment.
        /// </summary>
        private static IEnumerable<string> InvalidComments
        {
            get
            {
                // The 256-character case, set against the 250-character valid case below, places
                // the comment length limit these tests assume somewhere between those two lengths.
                yield return Rand.GetRandomStringLatin1(256);
                yield return " ";
                yield return "";
            }
        }

        /// <summary>
        /// The reserve comment test expects ChangeReserveComment to accept every value here without
        /// throwing.
        /// </summary>
        private static IEnumerable<string> ValidComments
        {
            get
            {
                yield return ".";
                yield return "TestComment";
                // The leading and trailing spaces check that padding alone does not get a comment
                // rejected. A single space counts as invalid, while padded text is accepted.
                yield return "     Comment";
                yield return "Comment     ";
                // This is the longest valid comment in the set and the upper edge of the range
                // that is expected to succeed.
                yield return Rand.GetRandomStringLatin1(250);
            }
        }

        /// <summary>
        /// Each case supplies four strings in a fixed order: client name, client surname, client
        /// comment and reserve comment. The random cases use lengths 60, 60, 500 and 250.
        /// </summary>
        private static IEnumerable ValidStrings()
        {
            // The first three cases take random strings from the Rand helpers at the same four
            // lengths, so only the kind of characters changes between them.
            yield return new TestCaseData(Rand.GetRandomStringLatin1(60), Rand.GetRandomStringLatin1(60),
                Rand.GetRandomStringLatin1(500), Rand.GetRandomStringLatin1(250));
            yield return new TestCaseData(Rand.GetRandomStringNumber(60), Rand.GetRandomStringNumber(60),
                Rand.GetRandomStringNumber(500), Rand.GetRandomStringNumber(250));
            yield return new TestCaseData(Rand.GetRandomStringSurrogateSymbols(60), Rand.GetRandomStringSurrogateSymbols(60),
                Rand.GetRandomStringSurrogateSymbols(500), Rand.GetRandomStringSurrogateSymbols(250));
            // The fixed cases put the same short run of special characters into all four fields.
            // Quotes, brackets, slashes and symbols must come back unchanged when the values are
            // read.
            yield return new TestCaseData("\" .'!?-,*@", "\" .'!?-,*@", "\" .'!?-,*@", "\" .'!?-,*@");
            yield return new TestCaseData("(){}[]<>;~", "(){}[]<>;~", "(){}[]<>;~", "(){}[]<>;~");
            yield return new TestCaseData(@"\/`#№$%^:&", @"\/`#№$%^:&", @"\/`#№$%^:&", @"\/`#№$%^:&");
            yield return new TestCaseData("_+=|", "_+=|", "_+=|", "_+=|");
        }

        /// <summary>
        /// Resolves the operation service from the shared ServiceProvider. Each credentials object
        /// comes from a sign-in by fixed PIN, so later calls depend on which object they are given.
        /// </summary>
        protected override void SetUp()
        {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
            // The same service instance carries out the sign-ins, so a failed sign-in here stops
            // the fixture before any test body runs.
            adminCredentials = operationService.AuthenticateByPin("777");
            waiterCredentials = operationService.AuthenticateByPin("111");
            managerCredentials = operationService.AuthenticateByPin("444");
        }

        #region Создание и старт банкета

        /// <summary>
        /// [API-137] Создание банкета
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateBanquet()
        {
            // The order sits on a random table in the "Бар" section and has two guests. The client
            // is new on each run, so tests do not share these objects.
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);

            // The start time is three hours ahead to satisfy the future-time rule. The order is
            // looked up by Id before it is passed in.
            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(3), client,
                operationService.GetOrderById(order.Id), adminCredentials);

            Assert.AreEqual(banquet.Status, ReserveStatus.New);
            // A new banquet takes its guest count from the order's EstimatedGuestsCount and its
            // tables from the order. The next assertion checks the first table.
            Assert.AreEqual(banquet.GuestsCount, operationService.GetOrderById(order.Id).EstimatedGuestsCount);
            Assert.AreEqual(banquet.Tables.First(), order.Tables.First());
        }

        /// <summary>
        /// [API-138] Создание банкета когда пользователь не имеет прав
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateBanquet_UserDoesNotHavePermission()
        {
            // Both fixtures are created with the admin credentials. Only the final CreateBanquet
            // call changes credentials, so that call alone is the one under test.
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);

            // Passing waiterCredentials is expected to fail the rights check for banquet creation.
            Assert.Throws<PermissionDeniedException>(() =>
                operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client,
                    operationService.GetOrderById(order.Id), waiterCredentials));
        }

        /// <summary>
        /// [API-139] Создание банкета когда EstimatedStartTime меньше текущего
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(TimeValues))]
        public void CreateBanquet_EstimatedStartTimeIsLessThanNow(DateTime estimatedStartTime)
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);

            // Each TimeValues entry is already in the past when this runs, so CreateBanquet must
            // refuse it as a constraint violation.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.CreateBanquet(
                    estimatedStartTime, client, operationService.GetOrderById(order.Id), adminCredentials));
        }

        /// <summary>
        /// [API-140] Создание банкета когда EstimatedGuestsCount заказа не равна GuestCount банкета
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCase(1, 2)]
        [TestCase(2, 1)]
        public void CreateBanquet_DifferentGuestCounts(int orderGuestCount, int reserveGuestCount)
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);

            // The whole sequence sits inside the lambda, so the assertion holds if any of the
            // three calls raises ConstraintViolationException. With case (1, 2), the order is set
            // to 1 guest, the banquet is created from it, and the banquet is then asked to hold 2.
            Assert.Throws<ConstraintViolationException>(() =>
            {
                // The order's estimated count is set first, because CreateBanquet copies it into
                // the banquet, as the CreateBanquet test asserts.
                operationService.ChangeEstimatedOrderGuestsCount(
                    orderGuestCount, operationService.GetOrderById(order.Id), adminCredentials);

                var banquetOne = operationService.CreateBanquet(
                    DateTime.Now + TimeSpan.FromHours(3), client,
                    operationService.GetOrderById(order.Id), adminCredentials);
                // This moves the banquet's count away from the order's count, which is the
                // mismatch the test expects to be refused.
                operationService.ChangeReserveGuestsCount(reserveGuestCount, banquetOne, adminCredentials);
            });
        }

        /// <summary>
        /// [API-141] Создание банкета для заказа в котором была напечатана хотя бы одна позиция
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateBanquet_OrderWithPrintedItems()
        {
            var order = CreateOrder(adminCredentials);
            var guest = order.Guests.First();
            var client = CreateClient(adminCredentials);

            // One baguette goes to the first guest. The product Id comes from
            // EnvironmentSpecificValues, so the test depends on that product existing in the
            // target environment.
            var product = operationService.AddOrderProductItem(
                1, operationService.GetProductById(EnvironmentSpecificValues.BaguetteId),
                operationService.GetOrderById(order.Id), guest, null, adminCredentials);

            // Printing the item marks it as printed. That state is what the following
            // CreateBanquet call must refuse.
            operationService.PrintOrderItems(adminCredentials, operationService.GetOrderById(order.Id),
                new List<IOrderRootItem> {product});

            // The order is fetched again after printing, so the call receives an order that has a
            // printed item.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.CreateBanquet(
                    DateTime.Now + TimeSpan.FromHours(2), client, operationService.GetOrderById(order.Id),
                    adminCredentials));
        }

        /// <summary>
        /// [API-142] Старт банкета
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(2), client, operationService.GetOrderById(order.Id),
                adminCredentials);

            // The user passed is the admin's own user object, taken from GetUser with the same
            // credentials.
            operationService.StartBanquet(banquet, operationService.GetUser(adminCredentials), adminCredentials);

            // The status is read back through GetReserveById, because the local banquet object was
            // obtained before StartBanquet ran.
            Assert.AreEqual(operationService.GetReserveById(banquet.Id).Status, ReserveStatus.Started);
        }

        /// <summary>
        /// [API-143] Старт банкета когда пользователь не имеет прав
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet_UserDoesNotHavePermission()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(2), client, operationService.GetOrderById(order.Id),
                adminCredentials);

            // The user argument is still the admin user. Only the credentials change to the
            // waiter's, so the expected denial follows the credentials argument.
            Assert.Throws<PermissionDeniedException>(() =>
                operationService.StartBanquet(banquet, operationService.GetUser(adminCredentials),
                    waiterCredentials));
        }

        /// <summary>
        /// [API-144] Старт банкета когда оперируем с резервом
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet_BanquetIsReserve()
        {
            // The helper picks a random table outside "Зал" and "Веранда", so this reserve never
            // lands on the fixed tables other tests select by number.
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(2), client, table, adminCredentials);

            // A plain reserve made with CreateReserve is not a banquet, so StartBanquet is
            // expected to reject it.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.StartBanquet(reserve, operationService.GetUser(adminCredentials),
                    adminCredentials));
        }

        /// <summary>
        /// [API-145] Старт банкета когда OrderId == null
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet_OrderIdIsNull()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            // This CreateBanquet overload takes a table instead of an order. The banquet therefore
            // has no order, and that is the condition StartBanquet must refuse.
            var banquet = operationService.CreateBanquet(
                 DateTime.Now + TimeSpan.FromHours(2), client, table, adminCredentials);

            // This is the same start call that succeeds in StartBanquet. The only difference is
            // the missing order.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.StartBanquet(banquet, operationService.GetUser(adminCredentials),
                    adminCredentials));
        }

        /// <summary>
        /// [API-146] Старт банкета когда состоянеи статуса !=New
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet_StatusIsNotNew()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(2), client, order,
                adminCredentials);
            // Cancelling moves the banquet out of New, and a start is then expected to fail. Here
            // the order object from CreateOrder is passed directly, without a second lookup.
            operationService.CancelReserve(adminCredentials, banquet, ReserveCancelReason.ClientRefused);

            Assert.Throws<ConstraintViolationException>(() =>
                operationService.StartBanquet(banquet, operationService.GetUser(adminCredentials),
                    adminCredentials));
        }

        /// <summary>
        /// [API-147] Печать предварительного чека банкета. Банкет не в статусе new.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintBanquetPreliminaryCheque_BanquetIsnNotInNewStatus()
        {
            var client = CreateClient(adminCredentials);
            var order = CreateOrder(adminCredentials);
            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(2), client, order, adminCredentials);
            // Starting the banquet is the step that takes it out of New before the print attempt.
            operationService.StartBanquet(banquet, operationService.GetUser(adminCredentials), adminCredentials);

            // The banquet is read again by Id, so PrintBanquet receives the state with the status
            // set by StartBanquet.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.PrintBanquet(adminCredentials, operationService.GetReserveById(banquet.Id)));
        }

        /// <summary>
        /// [API-148] Печать предварительного чека банкета. Банкет должен быть типом IReserve - указан стол без заказа
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintBanquetPreliminaryCheque_Reserve()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            // CreateReserve gives a reserve rather than a banquet. PrintBanquet is expected to
            // refuse that type of object.
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(2), client, table, adminCredentials);

            Assert.Throws<ConstraintViolationException>(() =>
                operationService.PrintBanquet(adminCredentials, reserve));
        }

        /// <summary>
        /// [API-149] Печать предварительного чека банкета. Банкет должен быть типом IOrder - указан заказ
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintBanquetPreliminaryCheque_BanquetWithoutOrder()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            // This is a banquet tied to a table with no order, so there is nothing for a
            // preliminary cheque to list.
            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(2), client, table, adminCredentials);

            Assert.Throws<ConstraintViolationException>(() =>
                operationService.PrintBanquet(adminCredentials, banquet));
        }

        /// <summary>
        /// [API-150] Печать предварительного чека банкета. Заказ пустой
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintBanquetPreliminaryCheque_BanquetIsEmptyOrder()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            // The order has guests but no items, so the banquet built from it is expected to fail
            // to print.
            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(3), client, order, adminCredentials);

            Assert.Throws<ConstraintViolationException>(() =>
                operationService.PrintBanquet(adminCredentials, banquet));
        }

        /// <summary>
        /// [API-151] Печать предварительного чека банкета
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintBanquetPreliminaryCheque()
        {
            var order = CreateOrder(adminCredentials);
            var guest = order.Guests.First();
            var client = CreateClient(adminCredentials);
            // The item is added before the banquet exists and is never printed.
            // CreateBanquet_OrderWithPrintedItems shows that a printed item would block the
            // banquet.
            operationService.AddOrderProductItem(1, operationService.GetProductById(EnvironmentSpecificValues.BaguetteId),
                operationService.GetOrderById(order.Id), guest, null, adminCredentials);
            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(3), client, operationService.GetOrderById(order.Id), adminCredentials);

            // There is no assertion. The test passes when PrintBanquet returns without throwing
            // for a New banquet whose order has one item.
            operationService.PrintBanquet(adminCredentials, banquet);
        }
        #endregion

        #region Создание и старт Резерва со столом
        /// <summary>
        /// [API-152] Создание резерва и бинд к заказу. Столы разные
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserveAndBindOrder_DifferentTableNumbers()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            // The filter keeps only tables whose number differs from the order's first table. The
            // match is by number only, not by section.
            var table =
                GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number != order.Tables.First().Number);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // Binding is expected to fail because the reserve's table number is not the order's
            // table number.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.BindReserveToOrder(reserve, order, adminCredentials));
        }

        /// <summary>
        /// [API-153] Создание резерва и бинд к заказу
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserveAndBindOrder()
        {
            var order = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            // Picking a table with the same number as the order's first table makes the bind below
            // meet the table rule.
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number == order.Tables.First().Number);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // The test passes if binding a New reserve to an order on the matching table does not
            // throw.
            operationService.BindReserveToOrder(reserve, order, adminCredentials);
        }

        /// <summary>
        /// [API-154] Создание резерва и бинд к заказу, резерв привязан к заказу
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserveAndBindOrder_ReserveIsBoundToOrder()
        {
            var orderFirst = CreateOrder(adminCredentials);
            var orderSecond = CreateOrder(adminCredentials);
            var client = CreateClient(adminCredentials);
            var table =
                GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number == orderFirst.Tables.First().Number);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            // After this first bind, the reserve counts as bound. The second bind, to another
            // order, is the call under test.
            operationService.BindReserveToOrder(reserve, orderFirst, adminCredentials);

            Assert.Throws<ConstraintViolationException>(() =>
                operationService.BindReserveToOrder(
                    reserve, orderSecond, adminCredentials));
        }

        /// <summary>
        /// [API-155] Создание резерва. EstimatedStartTime меньше DateTime.Now
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(TimeValues))]
        public void CreateReserve_EstimatedStartTimeIsLessThanNow(DateTime estimatedStartTime)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();

            // CreateReserve applies the same future-time rule as CreateBanquet, and it is checked
            // against the same past values.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.CreateReserve(estimatedStartTime, client, table, adminCredentials));
        }

        /// <summary>
        /// [API-156] Изменение комментария резерва, получение ArgumentOutOfRangeException при выходе за границы
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(InvalidComments))]
        [Ignore("")]
        public void ChangeReserveComment_InvalidComment(string comment)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // Each InvalidComments value must raise ArgumentOutOfRangeException, not
            // ConstraintViolationException. The comment is treated as a bad argument, not a state
            // conflict.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                operationService.ChangeReserveComment(comment, reserve, adminCredentials));
        }

        /// <summary>
        /// [API-158] Изменение комментария резерва. Корректные данные
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(ValidComments))]
        public void ChangeReserveComment_ValidComment(string comment)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // The test passes if ChangeReserveComment accepts each ValidComments value without
            // throwing.
            operationService.ChangeReserveComment(comment, reserve, adminCredentials);
        }

        /// <summary>
        /// [API-159] Изменение EstimatedStartTime, reserve" status == !New
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveEstimatedStartTime_ReserveIsNotInNewStatus()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            // Cancelling with ClientNotAppeared takes the reserve out of New, so the start-time
            // change that follows must be refused.
            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.ClientNotAppeared);

            // The new time is an hour and a half ahead and valid by itself. Only the status can
            // cause the expected failure.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.ChangeReserveEstimatedStartTime(
                    DateTime.Now + new TimeSpan(1, 30, 0), reserve, adminCredentials));
        }

        /// <summary>
        /// [API-160] Изменение EstimatedStartTime, EstimatedStartTime меньше DateTime.Now
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(TimeValues))]
        public void ChangeReserveEstimatedStartTime_TimeIsLessThanNow(DateTime estimatedStartTime)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table,
                adminCredentials);

            // The reserve is New and on a future time, so the past TimeValues entry is the only
            // cause for the expected refusal.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.ChangeReserveEstimatedStartTime(estimatedStartTime, reserve, adminCredentials));
        }

        /// <summary>
        /// [API-161] Изменение EstimatedStartTime
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveEstimatedStartTime()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // The reserve moves from three hours ahead to one and a half hours ahead. Earlier than
            // the first time is accepted as long as it stays in the future.
            operationService.ChangeReserveEstimatedStartTime(
                DateTime.Now + new TimeSpan(1, 30, 0), reserve, adminCredentials);
        }

        /// <summary>
        /// [API-162] Изменение количества гостей резерва, получение ArgumentOutOfRangeException при выходе за границы
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveGuestCount_NewCountIsMoreThanMaxOrLessThanMin(
            [Values(-1, 0, 1001)] int guestCount)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // The cases -1, 0 and 1001 are all expected to be out of range. So the tests assume a
            // count of at least 1 and a ceiling below 1001, with 13 accepted below.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                operationService.ChangeReserveGuestsCount(guestCount, reserve, adminCredentials));
        }

        /// <summary>
        /// [API-163] Изменение количества гостей резерва
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveGuestCount()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            // Thirteen falls inside the range that the out-of-range test brackets.
            operationService.ChangeReserveGuestsCount(13, reserve, adminCredentials);

            // The count is read back through GetReserveById so the check sees the stored value,
            // not the local object.
            Assert.AreEqual(operationService.GetReserveById(reserve.Id).GuestsCount, 13);
        }

        /// <summary>
        /// [API-164] Изменение продолжительности резерва, продолжительность &lt; 15 мин, &gt;24 часа или содержат секунду/милисекунды
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(ReserveDurationValues))]
        public void ChangeReserveDuration_InvalidDuration(TimeSpan reserveDuration)
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // Each ReserveDurationValues entry is expected to raise ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                operationService.ChangeReserveDuration(reserveDuration, reserve, adminCredentials));
        }

        /// <summary>
        /// [API-165] Изменение продолжительности резерва, корректные данные
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveDuration_ValidDuration()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // 125 minutes is a whole number of minutes between 15 minutes and 24 hours, so it
            // avoids all three rejected shapes.
            operationService.ChangeReserveDuration(TimeSpan.FromMinutes(125), reserve, adminCredentials);
        }

        /// <summary>
        /// [API-166] Изменение стола резерва. reserve статус = !New
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumber_ReserveIsNotInNewStatus()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = GetTableWhichIsNotInTheRoomOrVerandahSection();
            // The filter makes the second table differ by number from the first, so the change
            // below is a real move.
            var tableSecond = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number != tableFirst.Number);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, tableFirst, adminCredentials);
            // Cancelling with reason Other takes the reserve out of New before the table change is
            // attempted.
            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.Other);

            Assert.Throws<ConstraintViolationException>(() =>
                operationService.ChangeReserveTable(tableSecond, reserve, adminCredentials));
        }

        /// <summary>
        /// [API-167] Изменение стола резерва, привязанного к заказу
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumber_ReserveIsBoundToOrder()
        {
            var order = CreateOrder(adminCredentials);
            var guest = order.Guests.First();
            var client = CreateClient(adminCredentials);
            var tableFirst =
                GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number == order.Tables.First().Number);
            var tableSecond = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number != tableFirst.Number);
            // An item is added so the order bound below is not empty. This overload receives the
            // order object from CreateOrder directly.
            operationService.AddOrderProductItem(1,
                operationService.GetProductById(EnvironmentSpecificValues.MashedPotatoesId),
                order, guest, null, adminCredentials);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, tableFirst, adminCredentials);
            // Binding requires the reserve's table number to match the order's, and tableFirst was
            // filtered for that match.
            operationService.BindReserveToOrder(
                reserve, operationService.GetOrderById(order.Id), adminCredentials);

            // Once bound to an order, the reserve's table is expected to be fixed, even though
            // tableSecond is a valid free choice.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.ChangeReserveTable(tableSecond, reserve, adminCredentials));
        }

        /// <summary>
        /// [API-168] Изменение стола резерва
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumber()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var tableSecond = GetTableWhichIsNotInTheRoomOrVerandahSection(t => t.Number != tableFirst.Number);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, tableFirst, adminCredentials);

            // The test passes if the table of a New, unbound reserve can be changed.
            operationService.ChangeReserveTable(tableSecond, reserve, adminCredentials);
        }
        #endregion

        #region Резервы
        /// <summary>
        /// [API-169] Изменение оповещения для резерва
        /// "В резерв методом изменения добавили настройку. Она по дефолту переставляет резерв в true,
        /// можно по ресту отменить настройку. Это нужно для того, чтобы до обработки запроса клиента,
        /// на Home определённое количество раз была напечатана команда. Чтобы api которые у нас уже работают
        /// исправно работали, мы вводим новый вызов, которые позволит оповещать / не оповещать на Home."
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveReminder()
        {
            var client = CreateClient(adminCredentials);
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            // A newly created reserve is expected to have ShouldRemind set to true without any
            // extra call.
            Assert.AreEqual(operationService.GetReserveById(reserve.Id).ShouldRemind, true);

            // Turning the flag off must persist. It is read back by Id, not from the local object.
            operationService.ChangeReserveReminder(false, reserve, adminCredentials);
            Assert.AreEqual(operationService.GetReserveById(reserve.Id).ShouldRemind, false);
        }

        /// <summary>
        /// [API-170] Активация резерва это банкет
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ActivateReserve_ReserveIsBanquet()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            // The edit session gathers the client, the banquet and the activation, and applies
            // them only when SubmitChanges runs.
            var session = operationService.CreateEditSession();

            // A fresh Guid is used on each run, and the client has one main phone.
            var addClient = session.CreateClient(Guid.NewGuid(), "Jonathan", new List<PhoneDto>
            {
                new PhoneDto
                {
                    PhoneValue = "+79991112233",
                    IsMain = true
                }
            }, null, DateTime.Now);

            var addBanquet = session.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), addClient, table);
            // Queuing the activation does not throw. The rule against activating a banquet is
            // applied when the session is submitted.
            session.ActivateReserve(addBanquet);

            // Only SubmitChanges is inside the assertion, so the expected violation must come from
            // applying the session.
            Assert.Throws<ConstraintViolationException>(() => operationService.SubmitChanges(adminCredentials, session));
        }

        /// <summary>
        /// [API-171] Активация резерва 
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ActivateReserve()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var session = operationService.CreateEditSession();

            var addClient = session.CreateClient(Guid.NewGuid(), "Jonathan", new List<PhoneDto>
            {
                new PhoneDto
                {
                    PhoneValue = "+79991112233",
                    IsMain = true
                }
            }, null, DateTime.Now);

            var addReserve = session.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), addClient, table);
            // ActivateReserve returns an order stub. Guests are added to that stub in the same
            // session before submission.
            var addOrder = session.ActivateReserve(addReserve);
            // This AddOrderGuest overload takes a Guid and a name, unlike the two-argument form
            // the helpers use.
            session.AddOrderGuest(Guid.NewGuid(), Rand.GetRandomStringLatin1(10), addOrder);
            // Get maps the session stub for the reserve to the reserve that SubmitChanges created.
            var reserve = operationService.SubmitChanges(adminCredentials, session).Get(addReserve);
            // Activating the reserve is expected to leave it Closed once the order opens from it.
            Assert.AreEqual(operationService.GetReserveById(reserve.Id).Status, ReserveStatus.Closed);
        }

        /// <summary>
        /// [API-172] перезабуковать резерв в статусе New
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ReopenReserve_ReserveStatusIsNew()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // Reopening is only expected to work for a reserve that has been cancelled, so a New
            // reserve is refused.
            Assert.Throws<ConstraintViolationException>(() => operationService.ReopenReserve(reserve, adminCredentials));
        }

        /// <summary>
        /// [API-173] перезабуковать резерв типа банкет
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ReopenReserve_ReserveIsBanquet()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);
            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            // The banquet is cancelled first, so the refusal that follows comes from its being a
            // banquet, not from its status.
            operationService.CancelReserve(adminCredentials, banquet, ReserveCancelReason.Other);
            Assert.Throws<ConstraintViolationException>(() => operationService.ReopenReserve(banquet, adminCredentials));
        }

        /// <summary>
        /// [API-174] перезабуковать резерв 
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ReopenReserve()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            // ReopenReserve needs a reserve that has left New. Cancelling with ClientRefused gives
            // it that state.
            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.ClientRefused);

            operationService.ReopenReserve(reserve, adminCredentials);
            // Reopening is expected to bring the cancelled reserve back to New.
            Assert.AreEqual(operationService.GetReserveById(reserve.Id).Status, ReserveStatus.New);
        }

        /// <summary>
        /// [API-175] печать чека для стола в резерве. резерв не в статусе New
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintTableReservedCheque_ReserveIsNotNew()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);
            operationService.CancelReserve(adminCredentials, reserve, ReserveCancelReason.Other);

            // A cancelled reserve must not get a reserved-table cheque. The same call succeeds in
            // the next test while the reserve is New.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.PrintTableReservedCheque(adminCredentials, reserve));
        }

        /// <summary>
        /// [API-176] печать чека для стола в резерве 
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void PrintTableReservedCheque()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient(adminCredentials);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, table, adminCredentials);

            // There is no assertion. Printing for a New reserve passes if it does not throw.
            operationService.PrintTableReservedCheque(adminCredentials, reserve);
        }
        #endregion

        #region столы с заказом

        /// <summary>
        /// Opens an order on table 16 of "Зал" with the manager credentials, then expects a banquet
        /// on that same table to be accepted and to report the order's table.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateBanquet_TableWithOrder()
        {
            // Single throws unless exactly one table numbered 16 exists in the section. Each test
            // in this region uses its own number, from 16 to 19.
            var table = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Зал")
                .SelectMany(section => section.Tables).Single(t => t.Number == 16);
            var client = CreateClient(managerCredentials);
            var session = operationService.CreateEditSession();
            // The order is built in an edit session with one guest and applied by SubmitChanges.
            // Get returns the created order.
            var addOrder = session.CreateOrder(table);
            session.AddOrderGuest(null, addOrder);
            var order = operationService.SubmitChanges(managerCredentials, session).Get(addOrder);

            // CreateBanquet is called with the table, not the order, and the banquet's first table
            // must equal the occupied table.
            Assert.AreEqual(
                operationService.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3), client, table,
                    managerCredentials).Tables.First(), order.Tables.First());

            // The order is deleted with the admin credentials, not the manager's that created it.
            operationService.DeleteOrder(adminCredentials, order);
        }

        /// <summary>
        /// Places two separate orders on table 17, where the second has two guests and a banquet
        /// stub. It expects the submit, start and cleanup sequence to end in
        /// PermissionDeniedException.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void StartBanquet_TableWithOrder()
        {
            var table = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Зал")
                .SelectMany(section => section.Tables).Single(t => t.Number == 17);
            var client = CreateClient(managerCredentials);
            var user = operationService.GetUser(managerCredentials);
            var sessionFirst = operationService.CreateEditSession();
            var addOrder = sessionFirst.CreateOrder(table);
            sessionFirst.AddOrderGuest(null, addOrder);
            // The first order is applied on its own, so the table already holds an order when the
            // second session is built.
            var order = operationService.SubmitChanges(managerCredentials, sessionFirst).Get(addOrder);
            var sessionSecond = operationService.CreateEditSession();
            var addOrderSecond = sessionSecond.CreateOrder(table);
            sessionSecond.AddOrderGuest(null, addOrderSecond);
            sessionSecond.AddOrderGuest(null, addOrderSecond);
            // In this session the banquet stub is made from the second order's stub, so both are
            // created by the same submit.
            var addBanquetStub = sessionSecond.CreateBanquet(DateTime.Now + TimeSpan.FromHours(3),
                client, addOrderSecond);

            // All three calls sit in the lambda. The assertion holds if any one of them raises
            // PermissionDeniedException.
            Assert.Throws<PermissionDeniedException>(() =>
            {
                var banquet = operationService.SubmitChanges(managerCredentials, sessionSecond).Get(addBanquetStub);
                operationService.StartBanquet(banquet, user, managerCredentials);
                operationService.DeleteOrder(adminCredentials, order);
            });
        }

        /// <summary>
        /// Checks that a plain reserve can be placed on table 18 of "Зал" while an order is open
        /// there, and that it reports that table.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserve_TableWithOrder()
        {
            var table = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Зал")
                .SelectMany(section => section.Tables).Single(t => t.Number == 18);
            var client = CreateClient(managerCredentials);
            var session = operationService.CreateEditSession();
            var addOrder = session.CreateOrder(table);
            session.AddOrderGuest(null, addOrder);
            var order = operationService.SubmitChanges(managerCredentials, session).Get(addOrder);

            // CreateReserve on the occupied table must succeed and report the same first table as
            // the order.
            Assert.AreEqual(
                operationService.CreateReserve(
                    DateTime.Now + TimeSpan.FromHours(3), client, table, managerCredentials).Tables.First(),
                order.Tables.First());

            operationService.DeleteOrder(adminCredentials, order);
        }

        /// <summary>
        /// Opens an order on table 19 of "Зал", then expects activating a new reserve on the same
        /// table to be refused.
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ActivateReserve_TableWithOrder()
        {
            var table = operationService.GetRestaurantSections()
                .Where(section => section.Name == "Зал")
                .SelectMany(section => section.Tables).Single(t => t.Number == 19);
            var client = CreateClient(managerCredentials);
            var sessionFirst = operationService.CreateEditSession();
            var addOrderFirst = sessionFirst.CreateOrder(table);
            sessionFirst.AddOrderGuest(null, addOrderFirst);
            // The first session is submitted before the second is built, so table 19 holds an
            // order when the reserve is activated.
            operationService.SubmitChanges(managerCredentials, sessionFirst);
            var sessionSecond = operationService.CreateEditSession();
            var addReserve = sessionSecond.CreateReserve(DateTime.Now + TimeSpan.FromHours(3), client, table);
            // The activation stub gets one guest, matching the order shape used for the first
            // order.
            var addOrderStub = sessionSecond.ActivateReserve(addReserve);
            sessionSecond.AddOrderGuest(null, addOrderStub);

            // The refusal is expected at SubmitChanges, where the queued reserve and activation
            // are applied together.
            Assert.Throws<PermissionDeniedException>(() =>
                operationService.SubmitChanges(managerCredentials, sessionSecond));
        }


        #endregion

        #region Мультистол

        /// <summary>
        /// [API-177] Создание банкета с мульти столом
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateBanquet_MultipleTables()
        {
            var client = CreateClient(adminCredentials);
            // Tables 40 and 41 are looked up by number in "Веранда". Single fails unless each
            // number occurs exactly once there.
            var tableFirst = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 40);
            var tableSecond = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 41);
            var session = operationService.CreateEditSession();
            // The order is created on both tables at once through the list overload of
            // CreateOrder.
            var addOrder = session.CreateOrder((new List<ITable> { tableFirst, tableSecond }));
            session.AddOrderGuest(null, addOrder);
            session.AddOrderGuest(null, addOrder);
            var order = operationService.SubmitChanges(adminCredentials, session).Get(addOrder);

            // NUnit compares the two collections element by element, so the banquet must hold the
            // same tables in the same order as the order.
            Assert.AreEqual(
                operationService.CreateBanquet(
                    DateTime.Now + TimeSpan.FromHours(3), client,
                    operationService.GetOrderById(order.Id), adminCredentials).Tables,
                order.Tables);
        }

        /// <summary>
        /// [API-178] Создание резерва с мульти столом
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserve_MultipleTables()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 42);
            var tableSecond = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 43);

            // The list overload creates one reserve over tables 42 and 43. The test passes if no
            // exception is thrown.
            operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(1), client, new List<ITable> { tableFirst, tableSecond },
                adminCredentials);
        }

        /// <summary>
        /// [API-179] Создание резерва с мульти столом. Один из столов = null
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserve_MultipleTables_OneTableIsNull()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            // A null entry is expected to be refused as ArgumentException before any business rule
            // is applied.
            Assert.Throws<ArgumentException>(() =>
                operationService.CreateReserve(
                    DateTime.Now + TimeSpan.FromHours(1), client, new List<ITable> { tableFirst, null },
                    adminCredentials));
        }

        /// <summary>
        /// [API-180] Создание резерва с мульти столом. Два одинаковых столы
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserve_MultipleTables_DuplicateTable()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            // Listing table 44 twice is also expected to be refused as ArgumentException, not as a
            // constraint violation.
            Assert.Throws<ArgumentException>(() =>
                operationService.CreateReserve(
                    DateTime.Now + TimeSpan.FromHours(1), client, new List<ITable> { tableFirst, tableFirst },
                    adminCredentials));
        }

        /// <summary>
        /// [API-181] Создание резерва с мульти столом для столов в разных секциях
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void CreateReserve_MultipleTables_DifferentSections()
        {
            var client = CreateClient(adminCredentials);
            // One random table comes from "Веранда" and one from "Зал". Since the sections differ,
            // this is a constraint case, not an argument case.
            var tableFirst = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables));
            var tableSecond = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Зал")
                .SelectMany(section => section.Tables));
           
          Assert.Throws<ConstraintViolationException>(() =>
                operationService.CreateReserve(
                    DateTime.Now + TimeSpan.FromHours(1), client, new List<ITable> { tableFirst, tableSecond },
                    adminCredentials));
        }

        /// <summary>
        /// [API-183] изменение номера мульти столов. нормальный кейс
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumbers_MultipleTables()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 42);
            var tableSecond = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 43);
            var tableThird = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            var tableFourth = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 45);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, new List<ITable> { tableFirst, tableSecond },
                adminCredentials);

            // Both tables are replaced. The new pair is 44 and 45, in the same section as the old
            // pair.
            operationService.ChangeReserveTables(new List<ITable> { tableThird, tableFourth }, reserve,
                adminCredentials);
        }

        /// <summary>
        /// [API-184] изменение номера мульти столов. Меняется один из столов
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumbers_MultipleTables_OneTableNumber()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst= operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 42);
            var tableSecond = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 43);
            var tableThird = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(5), client, new List<ITable> { tableFirst, tableSecond },
                adminCredentials);
            // Table 42 is swapped for 44 while 43 is kept, so a partial replacement must be
            // accepted.
            operationService.ChangeReserveTables(new List<ITable> { tableThird, tableSecond }, reserve,
                adminCredentials);
        }

        /// <summary>
        /// [API-185] изменение номера мульти столов. Один из столов null
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumbers_MultipleTables_OneTableIsNull()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            var tableSecond = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 45);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, new List<ITable> { tableFirst, tableSecond },
                adminCredentials);

            // The same null rule as at creation applies when the table list is changed.
            Assert.Throws<ArgumentException>(() =>
                operationService.ChangeReserveTables(new List<ITable> { tableFirst, null }, reserve,
                    adminCredentials));
        }

        /// <summary>
        /// [API-186] изменение номера мульти столов. один из столы дубликат
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumbers_MultipleTables_DuplicateTable()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            var tableSecond = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 45);
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, new List<ITable> { tableFirst, tableSecond },
                adminCredentials);

            // Repeating one table in the new list is expected to fail the same way as at creation.
            Assert.Throws<ArgumentException>(() =>
                operationService.ChangeReserveTables(new List<ITable> { tableFirst, tableFirst }, reserve,
                    adminCredentials));
        }

        /// <summary>
        /// [API-187] изменение номера мульти столов. столы в разных секциях
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        public void ChangeReserveTableNumbers_MultipleTables_DifferentSections()
        {
            var client = CreateClient(adminCredentials);
            var tableFirst = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 44);
            var tableSecond = operationService.GetRestaurantSections().Where(section => section.Name == "Веранда")
                .SelectMany(section => section.Tables).Single(t => t.Number == 45);
            var tableThird = Rand.GetRandom(operationService.GetRestaurantSections().Where(section => section.Name == "Зал")
                .SelectMany(section => section.Tables));
            var reserve = operationService.CreateReserve(
                DateTime.Now + TimeSpan.FromHours(3), client, new List<ITable> { tableFirst, tableSecond },
                adminCredentials);

            // The new list mixes a "Веранда" table with a random "Зал" table. It is refused as a
            // constraint violation, while the reserve keeps its original pair.
            Assert.Throws<ConstraintViolationException>(() =>
                operationService.ChangeReserveTables(new List<ITable> { tableFirst, tableThird },
                    reserve, adminCredentials));
        }
        #endregion

        #region Параметризованные тесты

        /// <summary>
        /// [API-188] создание банкета. сложные имя гостя, фамилия гостя, комментарий к гостю, комментарий резерва
        /// </summary>
        [Test]
        [Category("EnvironmentSpecific")]
        [TestCaseSource(nameof(ValidStrings))]
        public void CreateBanquet_FillAllFields(string strName, string strSurname, string strClientComment,
            string strComment)
        {
            // A single main phone is enough here. The strings under test go into the name, surname
            // and comment fields.
            var phoneFirst = new PhoneDto
            {
                PhoneValue = "+79991112233",
                IsMain = true
            };

            var order = CreateOrder(adminCredentials);

            var session = operationService.CreateEditSession();

            // The client is created with strName, and the surname and client comment are queued in
            // the same session.
            var addClient = session.CreateClient(Guid.NewGuid(), strName , new List<PhoneDto>
            {
                phoneFirst
            }, null, DateTime.Now);

            session.ChangeClientSurname(strSurname, addClient);
            session.ChangeClientComment(strClientComment,addClient);

            // One SubmitChanges applies all three client edits, and Get returns the created
            // client.
            var client = operationService.SubmitChanges(adminCredentials, session).Get(addClient);

            var banquet = operationService.CreateBanquet(
                DateTime.Now + TimeSpan.FromHours(1), client,
                operationService.GetOrderById(order.Id), adminCredentials);

            // The reserve comment is set after the banquet exists, because it is a field of the
            // reserve, not of the client.
            operationService.ChangeReserveComment(strComment, banquet, adminCredentials);
            

            // Each value is read back by exact equality, so none of the four strings may be
            // trimmed, shortened or escaped when stored.
            Assert.AreEqual(strName, operationService.GetReserveById(banquet.Id).Client.Name);
            Assert.AreEqual(strSurname, operationService.GetReserveById(banquet.Id).Client.Surname);
            Assert.AreEqual(strClientComment, operationService.GetReserveById(banquet.Id).Client.Comment);
            Assert.AreEqual(strComment, operationService.GetReserveById(banquet.Id).Comment);

        }
        #endregion

        #region Вспомогательные функции

        /// <summary>
        /// Создаёт заказ
        /// </summary>
        /// <param name="credentials">Права доступа</param>
        /// <returns>Order</returns>
        private IOrder CreateOrder(ICredentials credentials)
        {
            // Picks a random table from the "Бар" section, so orders from this helper stay off the
            // fixed "Зал" and "Веранда" tables. Tables can repeat between calls.
            var fasttable = Rand.GetRandom(operationService.GetRestaurantSections()
                .Where(section => section.Name == "Бар")
                .SelectMany(section => section.Tables));
            var createOrderEditSession = operationService.CreateEditSession();
            var addOrder = createOrderEditSession.CreateOrder(fasttable);
            // Two guests are added through the overload that takes no name, so every order from
            // this helper starts with two guests.
            createOrderEditSession.AddOrderGuest(null, addOrder);
            createOrderEditSession.AddOrderGuest(null, addOrder);
            // SubmitChanges applies the session with the given credentials, and Get maps the order
            // stub to the created order.
            var order = operationService.SubmitChanges(credentials, createOrderEditSession).Get(addOrder);
            return order;
        }

        /// <summary>
        /// Создаёт клиента
        /// </summary>
        /// <param name="credentials">Права доступа</param>
        /// <returns>Client</returns>
        private IClient CreateClient(ICredentials credentials)
        {
            // The first phone is marked main and the second is not, so each client from this
            // helper has exactly one main phone.
            var phoneFirst = new PhoneDto
            {
                PhoneValue = "+79991112233",
                IsMain = true
            };
            var phoneSecond = new PhoneDto
            {
                PhoneValue = "+79991114455",
                IsMain = false
            };
            var session = operationService.CreateEditSession();
            // A new Guid on each call, with the same name every time, so clients are told apart by
            // that Guid.
            var addClient = session.CreateClient(Guid.NewGuid(), "Jonathan", new List<PhoneDto>
            {
                phoneFirst, phoneSecond
            }, null, DateTime.Now);
            // The client exists only after SubmitChanges. Get returns it for use in reserve and
            // banquet calls.
            var client = operationService.SubmitChanges(credentials, session).Get(addClient);
            return client;
        }

        /// <summary>
        /// Выбирает случайный стол, который явлется частью секции, с фильтром
        /// </summary>
        /// <returns> Table </returns>
        private ITable GetTableWhichIsNotInTheRoomOrVerandahSection(Func<ITable, bool> tableFilter = null)
        {
            // Excludes the sections named "Зал" and "Веранда" and flattens the rest into one table
            // sequence.
            var table = operationService.GetRestaurantSections()
                .Where(section => section.Name != "Зал" &&
                    section.Name != "Веранда")
                 .SelectMany(section => section.Tables);
            // With no filter, any table from the remaining sections can be chosen. The filter only
            // narrows this set.
            if (tableFilter != null)
            {
                table = table.Where(tableFilter);
            }
            // The LINQ query, filter included, runs when Rand.GetRandom enumerates it, so the
            // table data is read at that moment.
            return Rand.GetRandom(table);
        }
        #endregion
    }
}
