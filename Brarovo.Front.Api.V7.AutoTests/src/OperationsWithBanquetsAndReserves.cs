#pragma warning disable 618

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using NUnit.Framework;
using Brarovo.Front.Api.Data.Brd;
using Brarovo.Front.Api.Data.Common;
using Brarovo.Front.Api.Data.Orders;
using Brarovo.Front.Api.Data.Organization.Sections;
using Brarovo.Front.Api.Data.Security;
using Brarovo.Front.Api.Editors.Stubs;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Framework.Testing;

using Brarovo.Front.Api.Extensions;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    /// <summary>
    /// Every test here carries the EnvironmentSpecific category and depends on section names, table
    /// numbers, product ids and PINs present in the target environment. The asserted exception
    /// types show how the operations report problems: ConstraintViolationException for state or
    /// business rules, PermissionDeniedException for insufficient rights, and ArgumentException or
    /// ArgumentOutOfRangeException for bad arguments.
    /// </summary>
    [ TestFixture ]
    public sealed class OperationsWithBanquetsAndReserves : TestFixtureBase
    {
        /// <summary>
        /// Both values are captured once, when the type is initialised, so by the time a test runs
        /// they are already in the past. For example, if initialisation happens at T, the cases are
        /// T and T minus 1 ms. A test running at T plus a few seconds therefore passes start times
        /// that are earlier than now to the create and change-start-time operations.
        /// </summary>
        private static readonly DateTime[] TimeValues =
        {
            DateTime.Now,
            DateTime.Now - TimeSpan.FromMilliseconds( 1.0d )
        };

        /// <summary>
        /// The ChangeReserveDuration_InvalidDuration test expects ChangeReserveDuration to reject
        /// each of these durations (14 minutes, exactly 24 hours, and 4 hours 13 seconds) with
        /// ArgumentOutOfRangeException, while ChangeReserveDuration_ValidDuration expects 125
        /// minutes to be accepted.
        /// </summary>
        private static readonly TimeSpan[] ReserveDurationValues =
        {
            TimeSpan.FromMinutes( 14.0d ),
            new TimeSpan( 24, 0, 0 ),
            new TimeSpan( 4, 0, 13 )
        };

        /// <summary>
        /// Set in SetUp from the PIN "777". This is the default identity for creating orders,
        /// clients, reserves and banquets, and the only one used to delete orders in cleanup.
        /// </summary>
        private ICredentials adminCredentials;

        /// <summary>
        /// Set in SetUp from the PIN "111". It is used only as the acting credentials in the two
        /// tests that expect PermissionDeniedException from CreateBanquet and StartBanquet.
        /// </summary>
        private ICredentials waiterCredentials;

        /// <summary>
        /// Set in SetUp from the PIN "444". The table-with-order tests use it to create orders,
        /// clients, reserves and banquets on tables in the "Зал" section.
        /// </summary>
        private ICredentials managerCredentials;

        /// <summary>
        /// Feeds ChangeReserveComment_InvalidComment through TestCaseSource by member name.
        /// Renaming this property without updating the attribute string breaks that binding.
        /// </summary>
        private static IEnumerable<string> InvalidComments
        {
            get
            {
                // The random string is generated when NUnit enumerates the source, so its content
                // differs between runs while its length argument stays at 256.
                yield return Rand.GetRandomStringLatin1( 256 );
                // A single space and an empty string cover the whitespace-only and zero-length
                // cases next to the long string above.
                yield return " ";
                yield return "";
            }
        }

        /// <summary>
        /// Feeds ChangeReserveComment_ValidComment, where each value must be accepted without an
        /// exception. The set covers a one-character value, plain text, leading and trailing
        /// spaces, and a long random value.
        /// </summary>
        private static IEnumerable<string> ValidComments
        {
            get
            {
                yield return ".";
                yield return "TestComment";
                // Leading and trailing spaces are kept as-is in these two cases, so they check
                // that padding around real text is accepted rather than treated like the
                // whitespace-only value in InvalidComments.
                yield return "     Comment";
                yield return "Comment     ";
                // Length argument 250 here, against 256 in InvalidComments.
                yield return Rand.GetRandomStringLatin1( 250 );
            }
        }

        /// <summary>
        /// Each TestCaseData row supplies four arguments in parameter order for
        /// CreateBanquet_FillAllFields: client name, client surname, client comment and reserve
        /// comment. The first three rows use random strings with length arguments 60, 60, 500 and
        /// 250 drawn from one character family per row. The remaining rows repeat one punctuation
        /// string in all four positions.
        /// </summary>
        private static IEnumerable ValidStrings()
        {
            yield return new TestCaseData( Rand.GetRandomStringLatin1( 60 ), Rand.GetRandomStringLatin1( 60 ), Rand.GetRandomStringLatin1( 500 ), Rand.GetRandomStringLatin1( 250 ) );

            yield return new TestCaseData( Rand.GetRandomStringNumber( 60 ), Rand.GetRandomStringNumber( 60 ), Rand.GetRandomStringNumber( 500 ), Rand.GetRandomStringNumber( 250 ) );

            yield return new TestCaseData( Rand.GetRandomStringSurrogateSymbols( 60 ), Rand.GetRandomStringSurrogateSymbols( 60 ), Rand.GetRandomStringSurrogateSymbols( 500 ), Rand.GetRandomStringSurrogateSymbols( 250 ) );

            // The punctuation rows split the special characters into four groups, so a failing row
            // narrows down which group the server or round-trip mishandles.
            yield return new TestCaseData( "\" .'!?-,*@", "\" .'!?-,*@", "\" .'!?-,*@", "\" .'!?-,*@" );

            yield return new TestCaseData( @"(){}[]<>;~", @"(){}[]<>;~", @"(){}[]<>;~", @"(){}[]<>;~" );

            // The verbatim string keeps the backslash literal, so this row sends the backslash and
            // forward slash characters themselves rather than an escape sequence.
            yield return new TestCaseData( @"\/`#№$%^:&", @"\/`#№$%^:&", @"\/`#№$%^:&", @"\/`#№$%^:&" );

            yield return new TestCaseData( @"_+=|", @"_+=|", @"_+=|", @"_+=|" );
        }

        /// <summary>
        /// Queries the sections of the host terminal group on every call, without caching, so each
        /// table lookup in the tests reads the current section and table list from the operations.
        /// </summary>
        private static IReadOnlyList<IRestaurantSection> GetRestaurantSections()
        {
            return PluginContext.Operations.GetTerminalsGroupRestaurantSections( PluginContext.Operations.GetHostTerminalsGroup() );
        }

        /// <summary>
        /// Authenticates the three fixed PINs and stores the results in the credential fields.
        /// Every test reads these fields, so any test added here relies on this having run and on
        /// those PINs existing in the environment.
        /// </summary>
        protected override void SetUp()
        {
            adminCredentials = PluginContext.Operations.AuthenticateByPin( "777" );
            waiterCredentials = PluginContext.Operations.AuthenticateByPin( "111" );
            managerCredentials = PluginContext.Operations.AuthenticateByPin( "444" );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateBanquet()
        {
            // The order comes from CreateOrder, which adds two guests, so the banquet's guest
            // count below is compared against that order's estimated count.
            var order = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );

            // The order is fetched again by id instead of passing the object returned at creation,
            // so CreateBanquet receives the order as the operations currently report it.
            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, PluginContext.Operations.GetOrderById( order.Id ), adminCredentials );
            Assert.AreEqual( banquet.Status, ReserveStatus.New );
            // This checks that a banquet created from an order takes its guest count from the
            // order's EstimatedGuestsCount rather than from a separate argument.
            Assert.AreEqual( banquet.GuestsCount, PluginContext.Operations.GetOrderById( order.Id ).EstimatedGuestsCount);

            // Only the first table is compared; the order was created on a single table, so the
            // banquet is expected to sit on that same table.
            Assert.AreEqual( banquet.Tables.First(), order.Tables.First() );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateBanquet_UserDoesNotHavePermission()
        {
            var order = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );

            // The order and client are created with admin credentials; only the CreateBanquet call
            // switches to the waiter credentials, so the exception comes from that call alone.
            Assert.Throws< PermissionDeniedException >( () => PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, PluginContext.Operations.GetOrderById( order.Id ), waiterCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        [ TestCaseSource( "TimeValues" ) ]
        public void CreateBanquet_EstimatedStartTimeIsLessThanNow( DateTime estimatedStartTime )
        {
            var order = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );
            // Runs once per TimeValues entry. Both start times are in the past by the time the
            // test runs, so CreateBanquet must reject them with ConstraintViolationException.
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.CreateBanquet( estimatedStartTime, client, PluginContext.Operations.GetOrderById( order.Id ), adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        [ TestCase( 1, 2 ) ]
        [ TestCase( 2, 1 ) ]
        public void CreateBanquet_DifferentGuestCounts( int orderGuestCount, int reserveGuestCount )
        {
            var order = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );

            // All three calls run inside the assertion, so the test passes if any of them throws
            // ConstraintViolationException. Cases (1, 2) and (2, 1) set the order's estimated
            // guests first, create the banquet from that order, and then set the reserve's guest
            // count to a different number.
            Assert.Throws< ConstraintViolationException >(
                () =>
                {
                    // Changes the estimated guest count before the banquet exists. The banquet
                    // created next is built from the re-fetched order, so its guest count starts
                    // at orderGuestCount.
                    PluginContext.Operations.ChangeEstimatedOrderGuestsCount( orderGuestCount, PluginContext.Operations.GetOrderById( order.Id ), adminCredentials );
                    var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, PluginContext.Operations.GetOrderById( order.Id ), adminCredentials );
                    PluginContext.Operations.ChangeReserveGuestsCount( reserveGuestCount, banquet, adminCredentials );
                } );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateBanquet_OrderWithPrintedItems()
        {
            var order = CreateOrder( adminCredentials );
            var firstGuest = order.Guests.First();
            var client = CreateClient( adminCredentials );

            // Adds one item of the product whose id is EnvironmentSpecificValues.BaguetteId for
            // the order's first guest, and keeps the returned item so that exact item can be
            // printed next.
            var orderProductItem = PluginContext.Operations.AddOrderProductItem( 1,
                                                                                 PluginContext.Operations.GetProductById( EnvironmentSpecificValues.BaguetteId ),
                                                                                 PluginContext.Operations.GetOrderById( order.Id ),
                                                                                 firstGuest,
                                                                                 null,
                                                                                 adminCredentials );

            // Printing the item before creating the banquet is the state under test: the assertion
            // below expects CreateBanquet to reject an order that already has printed items.
            PluginContext.Operations.PrintOrderItems( adminCredentials, PluginContext.Operations.GetOrderById( order.Id ), new[] { orderProductItem } );

            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 2.0d ), client, PluginContext.Operations.GetOrderById( order.Id ), adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void StartBanquet()
        {
            var order = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );

            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 2.0d ), client, PluginContext.Operations.GetOrderById( order.Id ), adminCredentials );
            // StartBanquet takes the banquet, the user resolved from the admin credentials, and
            // the acting credentials. The status is then read back by id, because the local
            // banquet object is not what the assertion checks.
            PluginContext.Operations.StartBanquet( banquet, PluginContext.Operations.GetUser( adminCredentials ), adminCredentials );

            Assert.AreEqual( PluginContext.Operations.GetReserveById( banquet.Id ).Status, ReserveStatus.Started );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void StartBanquet_UserDoesNotHavePermission()
        {
            var order = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );

            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 2.0d ), client, PluginContext.Operations.GetOrderById( order.Id ), adminCredentials );

            // The user passed is the admin user, but the acting credentials are the waiter's, so
            // the expected PermissionDeniedException depends on the credentials of the caller, not
            // on the user argument.
            Assert.Throws< PermissionDeniedException >( () => PluginContext.Operations.StartBanquet( banquet, PluginContext.Operations.GetUser( adminCredentials ), waiterCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void StartBanquet_BanquetIsReserve()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient( adminCredentials );
            // A reserve created with CreateReserve, not CreateBanquet, is passed to StartBanquet
            // below; starting is expected to be refused for plain reserves.
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 2.0d ), client, new[] { table }, adminCredentials );

            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.StartBanquet( reserve, PluginContext.Operations.GetUser( adminCredentials ), adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void StartBanquet_OrderIdIsNull()
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            // This CreateBanquet overload takes tables instead of an order, so the banquet has no
            // order attached, and StartBanquet below is expected to reject it with
            // ConstraintViolationException.
            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 2.0d ), client, new[] { table }, adminCredentials );

            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.StartBanquet( banquet, PluginContext.Operations.GetUser( adminCredentials ), adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void StartBanquet_StatusIsNotNew()
        {
            var order = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );

            // Here the order object returned by CreateOrder is passed directly rather than
            // re-fetched by id.
            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 2.0d ), client, order, adminCredentials );
            // Cancelling moves the banquet out of the New status; StartBanquet is then expected to
            // refuse it.
            PluginContext.Operations.CancelReserve( adminCredentials, banquet, ReserveCancelReason.Neglected );

            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.StartBanquet( banquet, PluginContext.Operations.GetUser( adminCredentials ), adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void PrintBanquetPreliminaryCheque_BanquetIsnNotInNewStatus()
        {
            var client = CreateClient( adminCredentials );
            var order = CreateOrder( adminCredentials );

            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 2.0d ), client, order, adminCredentials );
            // After a successful start the banquet is no longer New. The reserve is re-read by id
            // before printing, so PrintBanquet sees the started status.
            PluginContext.Operations.StartBanquet( banquet, PluginContext.Operations.GetUser( adminCredentials ), adminCredentials );
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.PrintBanquet( adminCredentials, PluginContext.Operations.GetReserveById( banquet.Id ) ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void PrintBanquetPreliminaryCheque_Reserve()
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();

            // PrintBanquet is tried on a plain reserve here; only banquets are expected to print
            // the preliminary cheque.
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 2.0d ), client, new[] { table }, adminCredentials );
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.PrintBanquet( adminCredentials, reserve ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void PrintBanquetPreliminaryCheque_BanquetWithoutOrder()
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();

            // Built from tables, so the banquet has no order, and PrintBanquet is expected to
            // reject it.
            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 2.0d ), client, new[] { table }, adminCredentials );
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.PrintBanquet( adminCredentials, banquet ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void PrintBanquetPreliminaryCheque_BanquetIsEmptyOrder()
        {
            var order = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );

            // CreateOrder adds guests but no items, so this banquet's order is empty, and
            // PrintBanquet is expected to refuse it.
            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, order, adminCredentials );
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.PrintBanquet( adminCredentials, banquet ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void PrintBanquetPreliminaryCheque()
        {
            // This is the successful print path: a banquet built from an order that holds one
            // unprinted item and is still New. The test passes as long as no exception is thrown.
            var order = CreateOrder( adminCredentials );
            var firstGuest = order.Guests.First();
            var client = CreateClient( adminCredentials );
            // The order is re-fetched both when adding the item and when creating the banquet, so
            // the banquet is created from the order state that already contains the item.
            PluginContext.Operations.AddOrderProductItem( 1, PluginContext.Operations.GetProductById( EnvironmentSpecificValues.BaguetteId ), PluginContext.Operations.GetOrderById( order.Id ),
                                                          firstGuest, null, adminCredentials );

            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, PluginContext.Operations.GetOrderById( order.Id ), adminCredentials );
            PluginContext.Operations.PrintBanquet( adminCredentials, banquet );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateReserveAndBindOrder_DifferentTableNumbers()
        {
            var order = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );
            // The filter compares only table numbers, so the reserve lands on a table whose number
            // differs from the order's first table, and BindReserveToOrder is expected to reject
            // the mismatch.
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection( t => t.Number != order.Tables.First().Number );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.BindReserveToOrder( reserve, order, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateReserveAndBindOrder()
        {
            var order = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );
            // The filter keeps only tables whose number equals the order's first table number. The
            // binding below must then succeed without an exception.
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection( t => t.Number == order.Tables.First().Number );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            PluginContext.Operations.BindReserveToOrder( reserve, order, adminCredentials );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateReserveAndBindOrder_ReserveIsBoundToOrder()
        {
            var orderFirst = CreateOrder( adminCredentials );
            var orderSecond = CreateOrder( adminCredentials );
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection( t => t.Number == orderFirst.Tables.First().Number );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            // The first binding must succeed, so the ConstraintViolationException asserted next
            // comes only from trying to bind the same reserve to a second order.
            PluginContext.Operations.BindReserveToOrder( reserve, orderFirst, adminCredentials );
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.BindReserveToOrder( reserve, orderSecond, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        [ TestCaseSource( "TimeValues" ) ]
        public void CreateReserve_EstimatedStartTimeIsLessThanNow( DateTime estimatedStartTime )
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            // Runs once per TimeValues entry; CreateReserve must reject a start time that is
            // already in the past, just as CreateBanquet does.
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.CreateReserve( estimatedStartTime, client, new[] { table }, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        [ TestCaseSource( "InvalidComments" ) ]
        [ Ignore( "" ) ]
        public void ChangeReserveComment_InvalidComment( string comment )
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            // The assertion expects ArgumentOutOfRangeException, not ConstraintViolationException,
            // for each comment from InvalidComments.
            Assert.Throws< ArgumentOutOfRangeException >( () => PluginContext.Operations.ChangeReserveComment( comment, reserve, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        [ TestCaseSource( "ValidComments" ) ]
        public void ChangeReserveComment_ValidComment( string comment )
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            // Passing means ChangeReserveComment returned without throwing; the stored comment is
            // not read back here. CreateBanquet_FillAllFields does read a comment back.
            PluginContext.Operations.ChangeReserveComment( comment, reserve, adminCredentials );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveEstimatedStartTime_ReserveIsNotInNewStatus()
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            // Cancelling takes the reserve out of New; changing the start time to 1 h 30 min from
            // now is otherwise valid, so the rejection comes from the status.
            PluginContext.Operations.CancelReserve( adminCredentials, reserve, ReserveCancelReason.Cancelled );
            Assert.Throws< ConstraintViolationException >( () =>
                                                           PluginContext.Operations.ChangeReserveEstimatedStartTime( DateTime.Now + new TimeSpan( 1, 30, 0 ), reserve,
                                                                                                                     adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        [ TestCaseSource( "TimeValues" ) ]
        public void ChangeReserveEstimatedStartTime_TimeIsLessThanNow( DateTime estimatedStartTime )
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );
            // The reserve is created three hours ahead and is still New, so the rejection here
            // comes from the past start times supplied by TimeValues.
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.ChangeReserveEstimatedStartTime( estimatedStartTime, reserve, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveEstimatedStartTime()
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );
            // A start time of 1 h 30 min from now is in the future, and the reserve is still New,
            // so the change is expected to succeed.
            PluginContext.Operations.ChangeReserveEstimatedStartTime( DateTime.Now + new TimeSpan( 1, 30, 0 ), reserve, adminCredentials );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveGuestCount_NewCountIsMoreThanMaxOrLessThanMin( [ Values( -1, 0, 1001 ) ] int guestCount )
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            Assert.Throws< ArgumentOutOfRangeException >( () => PluginContext.Operations.ChangeReserveGuestsCount( guestCount, reserve, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveGuestCount()
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            PluginContext.Operations.ChangeReserveGuestsCount( 13, reserve, adminCredentials );
            // The count is read back by id, so this confirms that 13 was stored and not only
            // accepted.
            Assert.AreEqual( PluginContext.Operations.GetReserveById( reserve.Id ).GuestsCount, 13 );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        [ TestCaseSource( "ReserveDurationValues" ) ]
        public void ChangeReserveDuration_InvalidDuration( TimeSpan reserveDuration )
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            // Runs once per ReserveDurationValues entry, each expected to be rejected as out of
            // range.
            Assert.Throws< ArgumentOutOfRangeException >( () => PluginContext.Operations.ChangeReserveDuration( reserveDuration, reserve, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveDuration_ValidDuration()
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );
            // 125 minutes is the one duration this file expects ChangeReserveDuration to accept.
            PluginContext.Operations.ChangeReserveDuration( TimeSpan.FromMinutes( 125.0d ), reserve, adminCredentials );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveTableNumber_ReserveIsNotInNewStatus()
        {
            var client = CreateClient( adminCredentials );
            var tableFirst = GetTableWhichIsNotInTheRoomOrVerandahSection();
            // The second table is filtered to a different number from the first, so
            // ChangeReserveTables below really asks for a move rather than a no-op.
            var tableSecond = GetTableWhichIsNotInTheRoomOrVerandahSection( t => t.Number != tableFirst.Number );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { tableFirst }, adminCredentials );

            // NeglectedInsideHall is one of the three cancel reasons used in this file; any of
            // them takes the reserve out of New before the table change is tried.
            PluginContext.Operations.CancelReserve( adminCredentials, reserve, ReserveCancelReason.NeglectedInsideHall );
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.ChangeReserveTables( new[] { tableSecond }, reserve, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveTableNumber_ReserveIsBoundToOrder()
        {
            var order = CreateOrder( adminCredentials );
            var firstGuest = order.Guests.First();
            var client = CreateClient( adminCredentials );
            // The first table matches the order's first table by number, so the binding below can
            // succeed; the second has a different number and is the target of the rejected move.
            var tableFirst = GetTableWhichIsNotInTheRoomOrVerandahSection( t => t.Number == order.Tables.First().Number );
            var tableSecond = GetTableWhichIsNotInTheRoomOrVerandahSection( t => t.Number != tableFirst.Number );

            // Adds an item of the product whose id is EnvironmentSpecificValues.MashedPotatoesId,
            // so the order is not empty when the reserve is bound to it. Here the local order
            // object is passed instead of a re-fetched one.
            PluginContext.Operations.AddOrderProductItem( 1,
                                                          PluginContext.Operations.GetProductById( EnvironmentSpecificValues.MashedPotatoesId ),
                                                          order,
                                                          firstGuest,
                                                          null,
                                                          adminCredentials );

            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { tableFirst }, adminCredentials );
            PluginContext.Operations.BindReserveToOrder( reserve, PluginContext.Operations.GetOrderById( order.Id ),
                                                         adminCredentials );

            // Once the reserve is bound to an order, moving it to another table is expected to
            // fail with ConstraintViolationException.
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.ChangeReserveTables( new[] { tableSecond }, reserve, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveTableNumber()
        {
            var client = CreateClient( adminCredentials );
            var tableFirst = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var tableSecond = GetTableWhichIsNotInTheRoomOrVerandahSection( t => t.Number != tableFirst.Number );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { tableFirst }, adminCredentials );
            // On a New reserve with no order, moving to a table with a different number is
            // expected to succeed without an exception.
            PluginContext.Operations.ChangeReserveTables( new[] { tableSecond }, reserve, adminCredentials );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveReminder()
        {
            var client = CreateClient( adminCredentials );
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            // A newly created reserve is expected to have ShouldRemind set to true; the test then
            // switches it off and reads the value back by id.
            Assert.AreEqual( PluginContext.Operations.GetReserveById( reserve.Id ).ShouldRemind, true );
            PluginContext.Operations.ChangeReserveReminder( false, reserve, adminCredentials );
            Assert.AreEqual( PluginContext.Operations.GetReserveById( reserve.Id ).ShouldRemind, false );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ActivateReserve_ReserveIsBanquet()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            // The edit session collects changes locally and returns stubs; nothing reaches the
            // server until SubmitChanges. That is why the expected exception is asserted only
            // around SubmitChanges.
            var editSession = PluginContext.Operations.CreateEditSession();
            var client = editSession.CreateClient( Guid.NewGuid(), "Jonathan",
                                                    new List< PhoneDto > { new PhoneDto { PhoneValue = "+79991112233", IsMain = true } },
                                                    null, DateTime.Now );

            var banquetStub = editSession.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, table );
            // Activating a banquet stub is recorded in the session without an exception; the rule
            // against activating banquets is enforced when the session is submitted.
            editSession.ActivateReserve( banquetStub );

            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.SubmitChanges( adminCredentials, editSession ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ActivateReserve()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var editSession = PluginContext.Operations.CreateEditSession();
            var client = editSession.CreateClient( Guid.NewGuid(), "Jonathan",
                                                    new List< PhoneDto > { new PhoneDto { PhoneValue = "+79991112233", IsMain = true } },
                                                    null, DateTime.Now );

            var reserveStub = editSession.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, table );
            // ActivateReserve returns a stub for the order created by activation. A guest is added
            // to that stub so the submitted order has at least one guest.
            var orderStub = editSession.ActivateReserve( reserveStub );
            editSession.AddOrderGuest( Guid.NewGuid(), Rand.GetRandomStringLatin1( 10 ), orderStub );

            var result = PluginContext.Operations.SubmitChanges( adminCredentials, editSession );
            // SubmitChanges returns a result that maps each stub to the entity it created; Get
            // turns the reserve stub into the stored reserve.
            var reserve = result.Get( reserveStub );
            // After activation the reserve's status is expected to be Closed, not Started.
            Assert.AreEqual( PluginContext.Operations.GetReserveById( reserve.Id ).Status, ReserveStatus.Closed );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ReopenReserve_ReserveStatusIsNew()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient( adminCredentials );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            // Reopening requires a reserve that is no longer New, so a freshly created reserve is
            // refused.
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.ReopenReserve( reserve, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ReopenReserve_ReserveIsBanquet()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient( adminCredentials );
            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            // The banquet is cancelled first, so the rejection below comes from it being a
            // banquet, not from its status.
            PluginContext.Operations.CancelReserve( adminCredentials, banquet, ReserveCancelReason.NeglectedInsideHall );

            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.ReopenReserve( banquet, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ReopenReserve()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient( adminCredentials );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            PluginContext.Operations.CancelReserve( adminCredentials, reserve, ReserveCancelReason.Neglected );
            // Cancelled with reason Neglected, then reopened; the status read back by id must be
            // New again.
            PluginContext.Operations.ReopenReserve( reserve, adminCredentials );

            Assert.AreEqual( PluginContext.Operations.GetReserveById( reserve.Id ).Status, ReserveStatus.New );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void PrintTableReservedCheque_ReserveIsNotNew()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient( adminCredentials );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            // The reserve is cancelled first, so printing the reserved-table cheque is refused
            // because its status is no longer New.
            PluginContext.Operations.CancelReserve( adminCredentials, reserve, ReserveCancelReason.NeglectedInsideHall );
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.PrintTableReservedCheque( adminCredentials, reserve ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void PrintTableReservedCheque()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient( adminCredentials );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );

            // On a New reserve the reserved-table cheque is expected to print without an
            // exception.
            PluginContext.Operations.PrintTableReservedCheque( adminCredentials, reserve );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateBanquet_TableWithOrder()
        {
            // Single throws unless exactly one table numbered 16 exists in the section named
            // "Зал". The tests below use 17, 18 and 19, so each uses a different table in that
            // section.
            var table = GetRestaurantSections().Where( section => section.Name == "Зал" ).SelectMany( section => section.Tables ).Single( t => t.Number == 16 );

            var client = CreateClient( managerCredentials );

            var editSession = PluginContext.Operations.CreateEditSession();
            // The order is created on the exact table that the banquet targets below, so the
            // banquet is created on a table that already has an open order.
            var orderStab = editSession.CreateOrder( table );

            // The guest name is passed as null here, unlike ActivateReserve, which supplies a
            // random name.
            editSession.AddOrderGuest( null, orderStab );

            var order = PluginContext.Operations.SubmitChanges( managerCredentials, editSession ).Get( orderStab );

            // For manager credentials, creating a banquet on an occupied table is expected to
            // succeed, and the banquet's first table must equal the order's first table.
            Assert.AreEqual( PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, managerCredentials ).Tables.First(),
                             order.Tables.First() );

            // The order is deleted with admin credentials after the assertion; if the assertion
            // fails, this line is not reached and the order stays on table 16.
            PluginContext.Operations.DeleteOrder( adminCredentials, order );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void StartBanquet_TableWithOrder()
        {
            var table = GetRestaurantSections().Where( section => section.Name == "Зал" ).SelectMany( section => section.Tables ).Single( t => t.Number == 17 );

            var client = CreateClient( managerCredentials );

            var user = PluginContext.Operations.GetUser( managerCredentials );
            var editSession = PluginContext.Operations.CreateEditSession();
            var orderStab = editSession.CreateOrder( table );

            editSession.AddOrderGuest( null, orderStab );

            // The first order occupies table 17 before the second session is built; this existing
            // order is the condition under test.
            var order = PluginContext.Operations.SubmitChanges( managerCredentials, editSession ).Get( orderStab );

            var editSession2 = PluginContext.Operations.CreateEditSession();
            var order2Stab = editSession2.CreateOrder( table );

            editSession2.AddOrderGuest( null, order2Stab );
            editSession2.AddOrderGuest( null, order2Stab );
            // The banquet stub is attached to the second order stub from the same session, so
            // submitting creates the second order and its banquet together.
            var banquetStub = editSession2.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, order2Stab );

            // Submit, start and delete all run inside the assertion, so the test passes if any of
            // them throws PermissionDeniedException for the manager credentials. The delete runs
            // only if the calls before it succeed.
            Assert.Throws< PermissionDeniedException >( () =>
                                                        {
                                                            var banquet = PluginContext.Operations.SubmitChanges( managerCredentials, editSession2 ).Get( banquetStub );

                                                            PluginContext.Operations.StartBanquet( banquet, user, managerCredentials );

                                                            PluginContext.Operations.DeleteOrder( adminCredentials, order );
                                                        } );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateReserve_TableWithOrder()
        {
            var table = GetRestaurantSections().Where( section => section.Name == "Зал" ).SelectMany( section => section.Tables ).Single( t => t.Number == 18 );
            var client = CreateClient( managerCredentials );
            var editSession = PluginContext.Operations.CreateEditSession();
            var orderStab = editSession.CreateOrder( table );

            editSession.AddOrderGuest( null, orderStab );

            var order = PluginContext.Operations.SubmitChanges( managerCredentials, editSession ).Get( orderStab );

            Assert.AreEqual( PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, managerCredentials ).Tables.First(),
                             order.Tables.First() );
            PluginContext.Operations.DeleteOrder( adminCredentials, order );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ActivateReserve_TableWithOrder()
        {
            var table = GetRestaurantSections().Where( section => section.Name == "Зал" ).SelectMany( section => section.Tables ).Single( t => t.Number == 19 );
            var client = CreateClient( managerCredentials );
            var editSession = PluginContext.Operations.CreateEditSession();
            var orderStab = editSession.CreateOrder( table );

            editSession.AddOrderGuest( null, orderStab );

            // This first submission only puts an order on table 19; its result is not kept, and
            // the order is not deleted in this test.
            PluginContext.Operations.SubmitChanges( managerCredentials, editSession );
            var editSession2 = PluginContext.Operations.CreateEditSession();

            // The reserve is created and activated in a second session on the already occupied
            // table; submitting that session with manager credentials is expected to fail with
            // PermissionDeniedException.
            var reserveStub = editSession2.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, table );
            var orderStub = editSession2.ActivateReserve( reserveStub );

            editSession2.AddOrderGuest( null, orderStub );

            Assert.Throws< PermissionDeniedException >( () => PluginContext.Operations.SubmitChanges( managerCredentials, editSession2 ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateBanquet_MultipleTables()
        {
            var client = CreateClient( adminCredentials );
            // The sequence is lazy, so each Single below enumerates the section tables again.
            // Tables 40 and 41 must each exist exactly once in the section named "Веранда".
            var veranda = GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables );
            var firstTable = veranda.Single( t => t.Number == 40 );
            var secondTable = veranda.Single( t => t.Number == 41 );

            var editSession = PluginContext.Operations.CreateEditSession();
            // This CreateOrder overload takes a list of tables, so one order spans both tables 40
            // and 41.
            var orderStab = editSession.CreateOrder( new List< ITable > { firstTable, secondTable }, null );

            editSession.AddOrderGuest( null, orderStab );
            editSession.AddOrderGuest( null, orderStab );
            var order = PluginContext.Operations.SubmitChanges( adminCredentials, editSession ).Get( orderStab );

            // NUnit compares the two table sequences element by element, so the banquet must have
            // the same tables as the order, in the same order.
            Assert.AreEqual( PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, PluginContext.Operations.GetOrderById(order.Id), adminCredentials ).Tables, order.Tables );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateReserve_MultipleTables()
        {
            var client = CreateClient( adminCredentials );
            var veranda = GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables );
            var firstTable = veranda.Single( t => t.Number == 42 );
            var secondTable = veranda.Single( t => t.Number == 43 );

            // Tables 42 and 43 share the "Веранда" section, and a reservation over both is
            // expected to succeed. The start time here is one hour ahead rather than three.
            PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 1.0d ), client, new List< ITable > { firstTable, secondTable }, adminCredentials );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateReserve_MultipleTables_OneTableIsNull()
        {
            var client = CreateClient( adminCredentials );
            var firstTable = GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables ).Single( t => t.Number == 44 );
            // A null entry in the table list must be rejected with ArgumentException before any
            // section rule applies.
            Assert.Throws< ArgumentException >( () => PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 1.0d ), client, new List< ITable > { firstTable, null }, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateReserve_MultipleTables_DuplicateTable()
        {
            var client = CreateClient( adminCredentials );
            var firstTable = GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables ).Single( t => t.Number == 44 );
            // The same table object appears twice; the list is expected to be rejected with
            // ArgumentException.
            Assert.Throws< ArgumentException >( () => PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 1.0d ), client, new List< ITable > { firstTable, firstTable }, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CreateReserve_MultipleTables_DifferentSections()
        {
            var client = CreateClient( adminCredentials );
            // One random table comes from "Веранда" and one from "Зал"; a reserve spanning two
            // sections is expected to fail with ConstraintViolationException.
            var firstTable = Rand.GetRandom( GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables ) );
            var secondTable = Rand.GetRandom( GetRestaurantSections().Where( section => section.Name == "Зал" ).SelectMany( section => section.Tables ) );

            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 1.0d ), client,
                                                                                                         new List< ITable > { firstTable, secondTable }, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveTableNumbers_MultipleTables()
        {
            var client = CreateClient( adminCredentials );
            var veranda = GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables );
            var firstTableFirst = veranda.Single( t => t.Number == 42 );
            var firstTableSecond = veranda.Single( t => t.Number == 43 );
            var secondTableFirst = veranda.Single( t => t.Number == 44 );
            var secondTableSecond = veranda.Single( t => t.Number == 45 );

            // The reserve starts on 42 and 43 and is moved to 44 and 45, so both tables in the
            // list are replaced.
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new List< ITable > { firstTableFirst, firstTableSecond }, adminCredentials );
            PluginContext.Operations.ChangeReserveTables( new List< ITable > { secondTableFirst, secondTableSecond }, reserve, adminCredentials );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveTableNumbers_MultipleTables_OneTableNumber()
        {
            var client = CreateClient( adminCredentials );
            var veranda = GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables );
            var firstTableFirst = veranda.Single( t => t.Number == 42 );
            var firstTableSecond = veranda.Single( t => t.Number == 43 );
            var secondTableFirst = veranda.Single( t => t.Number == 44 );

            // The start time is five hours ahead here, where the neighbouring multi-table tests
            // use three.
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 5.0d ), client, new List< ITable > { firstTableFirst, firstTableSecond }, adminCredentials );
            // Only the first table changes (42 to 44), while 43 stays; a partial replacement that
            // keeps one original table is expected to succeed.
            PluginContext.Operations.ChangeReserveTables( new List< ITable > { secondTableFirst, firstTableSecond }, reserve, adminCredentials );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveTableNumbers_MultipleTables_OneTableIsNull()
        {
            var client = CreateClient( adminCredentials );
            var veranda = GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables );
            var firstTableFirst = veranda.Single( t => t.Number == 44 );
            var firstTableSecond = veranda.Single( t => t.Number == 45 );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new List< ITable > { firstTableFirst, firstTableSecond }, adminCredentials );
            // Replacing the tables with a list containing null must throw ArgumentException.
            Assert.Throws< ArgumentException >( () => PluginContext.Operations.ChangeReserveTables( new List< ITable > { firstTableFirst, null }, reserve, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveTableNumbers_MultipleTables_DuplicateTable()
        {
            var client = CreateClient( adminCredentials );
            var veranda = GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables );
            var firstTableFirst = veranda.Single( t => t.Number == 44 );
            var firstTableSecond = veranda.Single( t => t.Number == 45 );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new List< ITable > { firstTableFirst, firstTableSecond }, adminCredentials );
            // A replacement list that repeats one table must throw ArgumentException, just as it
            // does on creation.
            Assert.Throws< ArgumentException >( () => PluginContext.Operations.ChangeReserveTables( new List< ITable > { firstTableFirst, firstTableFirst }, reserve, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void ChangeReserveTableNumbers_MultipleTables_DifferentSections()
        {
            var client = CreateClient( adminCredentials );
            var firstTableFirst = GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables ).Single( t => t.Number == 44 );
            var firstTableSecond = GetRestaurantSections().Where( section => section.Name == "Веранда" ).SelectMany( section => section.Tables ).Single( t => t.Number == 45 );
            var secondTable = Rand.GetRandom( GetRestaurantSections().Where( section => section.Name == "Зал" ).SelectMany( section => section.Tables ) );
            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new List< ITable > { firstTableFirst, firstTableSecond }, adminCredentials );
            // The replacement keeps table 44 from "Веранда" and adds a random table from "Зал", so
            // the new set spans two sections and is expected to be refused.
            Assert.Throws< ConstraintViolationException >( () => PluginContext.Operations.ChangeReserveTables( new List< ITable > { firstTableFirst, secondTable }, reserve, adminCredentials ) );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        [ TestCaseSource( "ValidStrings" ) ]
        public void CreateBanquet_FillAllFields( string strName, string strSurname, string strClientComment, string strComment )
        {
            var phone = new PhoneDto { PhoneValue = "+79991112233", IsMain = true };

            var order = CreateOrder( adminCredentials );

            var editSession = PluginContext.Operations.CreateEditSession();
            // The client is built in an edit session so the surname and client comment can be set
            // on the same stub before one submission.
            var stub = editSession.CreateClient( Guid.NewGuid(), strName,
                                                    new List< PhoneDto > { phone },
                                                    null, DateTime.Now );
            editSession.ChangeClientSurname( strSurname, stub );
            editSession.ChangeClientComment( strClientComment, stub );
            var client = PluginContext.Operations.SubmitChanges( adminCredentials, editSession ).Get( stub );

            // A banquet built from the re-fetched order gets the reserve comment next; the four
            // values are then checked against the reserve as read back by id.
            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 1.0d ), client, PluginContext.Operations.GetOrderById( order.Id ), adminCredentials );
            PluginContext.Operations.ChangeReserveComment( strComment, banquet, adminCredentials );

            // Each assertion re-reads the reserve by id, so name, surname and client comment come
            // back through the reserve's Client, checking that the strings survive storage
            // unchanged.
            Assert.AreEqual( strName, PluginContext.Operations.GetReserveById( banquet.Id ).Client.Name );
            Assert.AreEqual( strSurname, PluginContext.Operations.GetReserveById( banquet.Id ).Client.Surname );
            Assert.AreEqual( strClientComment, PluginContext.Operations.GetReserveById( banquet.Id ).Client.Comment );
            Assert.AreEqual( strComment, PluginContext.Operations.GetReserveById( banquet.Id ).Comment );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CancelReserveReason_ReserveIsBanquet()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient( adminCredentials );

            var banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );
            // Three banquets are created and cancelled in turn on the same table; each is
            // cancelled before the next is created. Each CancelReason is read back by id after its
            // own cancellation.
            PluginContext.Operations.CancelReserve( adminCredentials, banquet, ReserveCancelReason.Neglected );
            var reserve = PluginContext.Operations.GetReserveById( banquet.Id );
            Assert.AreEqual( ReserveCancelReason.Neglected, reserve.CancelReason );

            banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );
            PluginContext.Operations.CancelReserve( adminCredentials, banquet, ReserveCancelReason.Cancelled );
            reserve = PluginContext.Operations.GetReserveById( banquet.Id );
            Assert.AreEqual( ReserveCancelReason.Cancelled, reserve.CancelReason );

            banquet = PluginContext.Operations.CreateBanquet( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );
            PluginContext.Operations.CancelReserve( adminCredentials, banquet, ReserveCancelReason.NeglectedInsideHall );
            reserve = PluginContext.Operations.GetReserveById( banquet.Id );
            Assert.AreEqual( ReserveCancelReason.NeglectedInsideHall, reserve.CancelReason );
        }

        [ Test ]
        [ NUnit.Framework.Category( "EnvironmentSpecific" ) ]
        public void CancelReserveReason()
        {
            var table = GetTableWhichIsNotInTheRoomOrVerandahSection();
            var client = CreateClient( adminCredentials );

            var reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );
            // Same pattern as the banquet version, using plain reserves: create, cancel with one
            // reason, read back, repeated for Neglected, Cancelled and NeglectedInsideHall.
            PluginContext.Operations.CancelReserve( adminCredentials, reserve, ReserveCancelReason.Neglected );
            var result = PluginContext.Operations.GetReserveById( reserve.Id );
            Assert.AreEqual( ReserveCancelReason.Neglected, result .CancelReason );

            reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );
            PluginContext.Operations.CancelReserve( adminCredentials, reserve, ReserveCancelReason.Cancelled );
            result = PluginContext.Operations.GetReserveById( reserve.Id );
            Assert.AreEqual( ReserveCancelReason.Cancelled, result.CancelReason );

            reserve = PluginContext.Operations.CreateReserve( DateTime.Now + TimeSpan.FromHours( 3.0d ), client, new[] { table }, adminCredentials );
            PluginContext.Operations.CancelReserve( adminCredentials, reserve, ReserveCancelReason.NeglectedInsideHall );
            result = PluginContext.Operations.GetReserveById( reserve.Id );
            Assert.AreEqual( ReserveCancelReason.NeglectedInsideHall, result.CancelReason );
        }

        /// <summary>
        /// Builds and submits in one edit session an order on a random table from the section named
        /// "Бар", with two guests whose names are null. It returns the created order, mapped from
        /// its stub.
        /// </summary>
        private IOrder CreateOrder( ICredentials credentials )
        {
            var table = Rand.GetRandom( GetRestaurantSections().Where( section => section.Name == "Бар" ).SelectMany( section => section.Tables ) );

            var editSession = PluginContext.Operations.CreateEditSession();
            var stub = editSession.CreateOrder( table );
            // Two guests are added, so tests that create a banquet from this order start with two
            // guests.
            editSession.AddOrderGuest( null, stub );
            editSession.AddOrderGuest( null, stub );

            return PluginContext.Operations.SubmitChanges( credentials, editSession ).Get( stub );
        }

        /// <summary>
        /// Submits a new client under a fresh Guid with a fixed first name, one main phone and one
        /// extra phone, using the given credentials. It returns the stored client mapped from its
        /// stub.
        /// </summary>
        private IClient CreateClient( ICredentials credentials )
        {
            var phone = new PhoneDto { PhoneValue = "+79991112233", IsMain = true };
            var additionalPhone = new PhoneDto { PhoneValue = "+79991114455", IsMain = false };

            var editSession = PluginContext.Operations.CreateEditSession();
            var stub = editSession.CreateClient( Guid.NewGuid(), "Jonathan",
                                                    new List< PhoneDto > { phone, additionalPhone },
                                                    null, DateTime.Now );

            return PluginContext.Operations.SubmitChanges( credentials, editSession ).Get( stub );
        }

        /// <summary>
        /// Collects the tables of every section except those named "Зал" and "Веранда", applies the
        /// optional filter if one is given, and returns one at random. With no filter any remaining
        /// table can be chosen, so two calls can return the same table unless a filter such as a
        /// different number is used.
        /// </summary>
        private ITable GetTableWhichIsNotInTheRoomOrVerandahSection( Func< ITable, bool > tableFilter = null )
        {
            var tables = GetRestaurantSections().Where( section => section.Name != "Зал" && section.Name != "Веранда" ).SelectMany( section => section.Tables );

            if( tableFilter != null )
            {
                // Where is lazy, so the filter runs only while GetRandom enumerates the tables.
                // Filters that read another table's Number see its value at that moment.
                tables = tables.Where( tableFilter );
            }

            return Rand.GetRandom( tables );
        }
    }
}
