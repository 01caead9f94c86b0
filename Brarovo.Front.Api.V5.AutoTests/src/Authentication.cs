/*
 * Checks AuthenticateByPin's input handling. A null PIN should throw ArgumentNullException, and a
 * badly formed one ArgumentException. A well-formed but unknown PIN should throw
 * AuthenticationException, and a known PIN should return non-null credentials. The last two depend
 * on the PINs set up in the test environment.
 */
using System;
using NUnit.Framework;
using Brarovo.Front.Api.V5.Exceptions;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V5.AutoTests.Operations
{
	[TestFixture]
	public sealed class Authentication : TestFixtureBase
	{
		private IOperationService operationService;

		#region Overrides of TestFixtureBase

		protected override void SetUp()
		{
			operationService = ServiceProvider.Instance.GetService<IOperationService>();
		}

		#endregion

		#region " AuthenticateByPin tests "

		[Test]
		[Category("Universal")]
		public void AuthenticateUsingNullPin()
		{
			Assert.Throws<ArgumentNullException>(
				() => operationService.AuthenticateByPin(null)
				);
		}

		[Test]
		[Category("Universal")]
		public void AuthenticateUsingInvalidPin(
			[Values("", " 42", "123 ", "1 234", "word", "q888", "007-0", "56t78", "123.456", "123,456", "-777")] string invalidPin)
		{
			// Every case except the empty string contains a space, a letter, a sign or a
			// separator, so only PINs made of digits alone reach the credential check.
			Assert.Throws<ArgumentException>(
				() => operationService.AuthenticateByPin(invalidPin)
				);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AuthenticateUsingUnknownPin([Values("12345", "357")] string unknownPin)
		{
			// These PINs are well formed, so the call gets past the format check and fails only
			// because no credentials match.
			Assert.Throws<AuthenticationException>(
				() => operationService.AuthenticateByPin(unknownPin)
				);
		}

		[Test]
		[Category("EnvironmentSpecific")]
		public void AuthenticateByPin([Values("777", "111")] string pin)
		{
			var result = operationService.AuthenticateByPin(pin);

			Assert.IsNotNull(result);
		}

		#endregion
	}
}
