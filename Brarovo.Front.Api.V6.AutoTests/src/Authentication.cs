/*
 * Checks PIN authentication through the operation service resolved in SetUp. A null PIN must raise
 * ArgumentNullException and a malformed PIN must raise ArgumentException. A well-formed PIN that
 * the target server does not accept must raise AuthenticationException, and an accepted PIN must
 * return non-null credentials. The EnvironmentSpecific cases hold only on a server where those
 * exact PINs are, or are not, registered.
 */
using System;
using NUnit.Framework;
using Brarovo.Framework.Common;
using Brarovo.Framework.Testing;
using Brarovo.Front.Api.Exceptions;

namespace Brarovo.Front.Api.V6.AutoTests.Operations
{
    [TestFixture]
    public sealed class Authentication : TestFixtureBase {
        private IOperationService operationService;

        #region SetUp

        protected override void SetUp() {
            operationService = ServiceProvider.Instance.GetService<IOperationService>();
        }

        #endregion

        #region Tests

        [Test]
        [Category("Universal")]
        public void AuthenticateUsingNullPin() {
            Assert.Throws<ArgumentNullException>(() => operationService.AuthenticateByPin(null));
        }

        [Test]
        [Category("Universal")]
        public void AuthenticateUsingInvalidPin(
            [Values("", " 42", "123 ", "1 234", "word", "q888", "007-0", "56t78", "123.456", "123,456", "-777")] string invalidPin) {
            Assert.Throws<ArgumentException>(() => operationService.AuthenticateByPin(invalidPin));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AuthenticateUsingUnknownPin([Values("12345", "357")] string unknownPin) {
            Assert.Throws<AuthenticationException>(() => operationService.AuthenticateByPin(unknownPin));
        }

        [Test]
        [Category("EnvironmentSpecific")]
        public void AuthenticateByPin([Values("777", "111")] string pin) {
            Assert.IsNotNull(operationService.AuthenticateByPin(pin));
        }

        #endregion
    }
}
