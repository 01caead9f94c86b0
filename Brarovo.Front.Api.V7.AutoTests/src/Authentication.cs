/*
 * Tests PIN authentication through PluginContext.Operations.AuthenticateByPin, expecting a
 * distinct outcome for a null PIN, for malformed PINs, for PINs the environment does not know and
 * for PINs it accepts.
 */
using System;
using NUnit.Framework;
using Brarovo.Front.Api.Exceptions;
using Brarovo.Framework.Testing;

namespace Brarovo.Front.Api.V7.AutoTests.Operations
{
    [TestFixture]
	public sealed class Authentication : TestFixtureBase
	{
		[Test]
        [Category("Universal")]
		public void AuthenticateUsingNullPin()
		{
			Assert.Throws<ArgumentNullException>(() => PluginContext.Operations.AuthenticateByPin(null));
		}

		[Test]
        [Category("Universal")]
		public void AuthenticateUsingInvalidPin([Values("", " 42", "123 ", "1 234", "word", "q888", "007-0", "56t78", "123.456", "123,456", "-777")] string invalidPin)
		{
			// Each value is empty or contains a non-digit character such as a space, letter, sign
			// or separator, so each must fail as malformed with ArgumentException.
			Assert.Throws<ArgumentException>(() => PluginContext.Operations.AuthenticateByPin(invalidPin));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AuthenticateUsingUnknownPin([Values("12345", "357")]string unknownPin)
        {
            // These PINs are digits only and so well formed, which makes AuthenticationException
            // the expected failure; they must stay unassigned in the test environment.
            Assert.Throws<AuthenticationException>(() => PluginContext.Operations.AuthenticateByPin(unknownPin));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AuthenticateByPin([Values("777", "111")] string pin)
		{
			Assert.IsNotNull(PluginContext.Operations.AuthenticateByPin(pin));
        }
    }
}
