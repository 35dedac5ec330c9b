using System;
using AlarmeMesh.Security;
using Xunit;

namespace NetManager.Tests
{
    /// <summary>
    /// AlarmeMesh's permission checks (Security/AuthProvider.cs and DefaultAuthProvider.cs, compiled
    /// in here). The provider is process-wide, so the checks run in this one class, one at a time.
    /// The operation lists are those ACL.GetPermissions gives a Master, a Supervisor and an Operador.
    /// </summary>
    public class ClientSecurityTests
    {
        private static readonly object[] Master = { "CAN_MASTER", "CAN_SUPERVISOR" };
        private static readonly object[] Supervisor = { "CAN_SUPERVISOR" };
        private static readonly object[] Operador = new object[0];

        private class FixedProvider : AuthProvider
        {
            public override bool CheckAccess(string operation) { return operation == "X"; }
            public override bool CheckAccess(object commandParameter) { return false; }
        }

        private class NoListProvider : AuthProvider
        {
            public override bool CheckAccess(string operation) { return true; }
            public override bool CheckAccess(object commandParameter) { return true; }
        }

        [Fact]
        public void Initialize_GivesTheProviderWithTheUsersOperations()
        {
            AuthProvider.Initialize<DefaultAuthProvider>(Master);

            Assert.IsType<DefaultAuthProvider>(AuthProvider.Instance);
            Assert.True(AuthProvider.Instance.CheckAccess("CAN_MASTER"));
            Assert.True(AuthProvider.Instance.CheckAccess("CAN_SUPERVISOR"));
            Assert.False(AuthProvider.Instance.CheckAccess("CAN_DELETE"));
        }

        [Fact]
        public void Operations_AreComparedIgnoringCase()
        {
            AuthProvider.Initialize<DefaultAuthProvider>(Supervisor);

            Assert.True(AuthProvider.Instance.CheckAccess("can_supervisor"));
            Assert.False(AuthProvider.Instance.CheckAccess("can_master"));
        }

        [Fact]
        public void AUserWithoutOperations_IsDeniedEverything()
        {
            AuthProvider.Initialize<DefaultAuthProvider>(Operador);

            Assert.False(AuthProvider.Instance.CheckAccess("CAN_SUPERVISOR"));
            Assert.False(AuthProvider.Instance.CheckAccess("CAN_MASTER"));
        }

        [Fact]
        public void NullOrEmptyOperation_IsDenied()
        {
            AuthProvider.Initialize<DefaultAuthProvider>(Master);

            Assert.False(AuthProvider.Instance.CheckAccess((string)null));
            Assert.False(AuthProvider.Instance.CheckAccess(""));
            Assert.False(AuthProvider.Instance.CheckAccess((object)null));
        }

        [Fact]
        public void CommandParameter_IsCheckedByItsText()
        {
            AuthProvider.Initialize<DefaultAuthProvider>(new object[] { "CAN_MASTER", "5" });

            Assert.True(AuthProvider.Instance.CheckAccess((object)"CAN_MASTER"));
            Assert.True(AuthProvider.Instance.CheckAccess((object)5));
            Assert.False(AuthProvider.Instance.CheckAccess((object)6));
        }

        [Fact]
        public void InitializingAgain_ReplacesThePermissions()
        {
            AuthProvider.Initialize<DefaultAuthProvider>(Master);
            Assert.True(AuthProvider.Instance.CheckAccess("CAN_MASTER"));

            // A log-off and a login as another user: the new list is the only one checked.
            AuthProvider.Initialize<DefaultAuthProvider>(Supervisor);
            Assert.False(AuthProvider.Instance.CheckAccess("CAN_MASTER"));
            Assert.True(AuthProvider.Instance.CheckAccess("CAN_SUPERVISOR"));
        }

        [Fact]
        public void ParameterlessInitialize_UsesTheGivenProvider()
        {
            AuthProvider.Initialize<FixedProvider>();

            Assert.IsType<FixedProvider>(AuthProvider.Instance);
            Assert.True(AuthProvider.Instance.CheckAccess("X"));
            Assert.False(AuthProvider.Instance.CheckAccess("Y"));
        }

        [Fact]
        public void ProviderWithoutAListConstructor_CannotBeInitializedWithOne()
        {
            Assert.ThrowsAny<Exception>(() => AuthProvider.Initialize<NoListProvider>(Master));
        }
    }
}
