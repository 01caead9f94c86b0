/*
 * Tests the operation service's calls for adding error, warning and notification messages. The
 * cases cover valid text with timeouts, null text, null sender, a negative timeout and long
 * Latin-1 strings. Every test uses the service resolved in SetUp and the fixed sender name, and
 * each argument-checking test wraps a single call.
 */
using System;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	[TestFixture]
	public sealed class DiagnosticMessages : TestFixtureBase
	{
		private IOperationService operationService;
		/// <summary>
		/// Passed as the sender to every call except in the null-sender tests.
		/// </summary>
		private const string Sender = "Api.V5.AutoTests";

		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
		}

		/// <summary>
		/// This test has no assertions, so it passes as long as none of the three calls throws; the
		/// timeouts are 15 s for the error, 10 s for the warning and 5 s for the notification.
		/// </summary>
		[Test]
		[Category("Universal")]
		public void DisplayMessages()
		{
			operationService.AddErrorMessage(Rand.GetRandomString(10), Sender, TimeSpan.FromSeconds(15));
			operationService.AddWarningMessage(Rand.GetRandomString(10), Sender, TimeSpan.FromSeconds(10));
			operationService.AddNotificationMessage(Rand.GetRandomString(10), Sender, TimeSpan.FromSeconds(5));
		}

		[Test]
		[Category("Universal")]
		public void DisplayNullErrorMessage()
		{
			// NUnit's Assert.Throws requires this exact exception type, so a derived exception or
			// no exception fails the test; this is the overload without a timeout.
			Assert.Throws<ArgumentNullException>(() => operationService.AddErrorMessage(null, Sender));
		}

		[Test]
		[Category("Universal")]
		public void DisplayNullWarningMessage()
		{
			Assert.Throws<ArgumentNullException>(() => operationService.AddWarningMessage(null, Sender));
		}

		[Test]
		[Category("Universal")]
		public void DisplayNullNotificationMessage()
		{
			Assert.Throws<ArgumentNullException>(() => operationService.AddNotificationMessage(null, Sender));
		}

		[Test]
		[Category("Universal")]
		public void DisplayErrorMessageWithNullSender()
		{
			// The message text is valid here, so only the null sender can trigger the exception.
			Assert.Throws<ArgumentNullException>(() => operationService.AddErrorMessage(Rand.GetRandomString(10), null));
		}

		[Test]
		[Category("Universal")]
		public void DisplayWarningMessageWithNullSender()
		{
			Assert.Throws<ArgumentNullException>(() => operationService.AddWarningMessage(Rand.GetRandomString(10), null));
		}

		[Test]
		[Category("Universal")]
		public void DisplayNotificationMessageWithNullSender()
		{
			Assert.Throws<ArgumentNullException>(() => operationService.AddNotificationMessage(Rand.GetRandomString(10), null));
		}

		[Test]
		[Category("Universal")]
		public void DisplayErrorMessageWithNegativeTimeout()
		{
			// TimeSpan.FromSeconds(-10) yields a negative interval, which must be rejected with
			// ArgumentOutOfRangeException specifically.
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddErrorMessage(Rand.GetRandomString(10), Sender, TimeSpan.FromSeconds(-10)));
		}

		[Test]
		[Category("Universal")]
		public void DisplayWarningMessageWithNegativeTimeout()
		{
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddWarningMessage(Rand.GetRandomString(10), Sender, TimeSpan.FromSeconds(-10)));
		}

		[Test]
		[Category("Universal")]
		public void DisplayNotificationMessageWithNegativeTimeout()
		{
			Assert.Throws<ArgumentOutOfRangeException>(() => operationService.AddNotificationMessage(Rand.GetRandomString(10), Sender, TimeSpan.FromSeconds(-10)));
		}

		/// <summary>
		/// Runs twice, first with a 4000-character message and a 256-character sender, then with
		/// 4001 and 255; it asserts nothing, so each case passes only if all three calls accept the
		/// strings without throwing.
		/// </summary>
		[Test]
		[Category("Universal")]
		[TestCase(4000, 256)]
		[TestCase(4001, 255)]
		public void DisplayMaxLenghtMessage(int messageLength, int senderLength)
		{
			operationService.AddErrorMessage(Rand.GetRandomStringLatin1(messageLength), Rand.GetRandomStringLatin1(senderLength), TimeSpan.FromSeconds(15));
			operationService.AddWarningMessage(Rand.GetRandomStringLatin1(messageLength), Rand.GetRandomStringLatin1(senderLength), TimeSpan.FromSeconds(10));
			operationService.AddNotificationMessage(Rand.GetRandomStringLatin1(messageLength), Rand.GetRandomStringLatin1(senderLength), TimeSpan.FromSeconds(5));
		}
	}
}
