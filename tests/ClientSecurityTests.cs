using AlarmeMesh.Security;
using Common;
using Xunit;

namespace NetManager.Tests
{
    /// <summary>
    /// AlarmeMesh's permission checks (ACL.cs and Security/AuthProvider.cs, DefaultAuthProvider.cs,
    /// compiled in here), set up as the Login window sets them. The provider is process-wide, so the
    /// checks run in this one class, one at a time.
    /// </summary>
    public class ClientSecurityTests
    {
        private static void LogIn(int userType) => AuthProvider.Initialize<DefaultAuthProvider>(ACL.GetPermissions(userType));

        [Fact]
        public void EachUserTypeIsGrantedItsOperationsAndALaterLoginReplacesThem()
        {
            LogIn(0);   // Master
            Assert.True(AuthProvider.Instance.CheckAccess(ACL.CAN_MASTER));
            Assert.True(AuthProvider.Instance.CheckAccess(ACL.CAN_SUPERVISOR));
            Assert.False(AuthProvider.Instance.CheckAccess("CAN_DELETE"));

            LogIn(1);   // Supervisor
            Assert.False(AuthProvider.Instance.CheckAccess(ACL.CAN_MASTER));
            Assert.True(AuthProvider.Instance.CheckAccess(ACL.CAN_SUPERVISOR));

            LogIn(2);   // Operador
            Assert.False(AuthProvider.Instance.CheckAccess(ACL.CAN_SUPERVISOR));
            Assert.False(AuthProvider.Instance.CheckAccess(ACL.CAN_MASTER));
        }

        [Fact]
        public void OperationsAreComparedIgnoringCaseAndCommandParametersByTheirText()
        {
            AuthProvider.Initialize<DefaultAuthProvider>(new object[] { ACL.CAN_SUPERVISOR, "5" });

            Assert.True(AuthProvider.Instance.CheckAccess("can_supervisor"));
            Assert.True(AuthProvider.Instance.CheckAccess((object)"CAN_SUPERVISOR"));   // AuthDelegateCommand's check
            Assert.True(AuthProvider.Instance.CheckAccess((object)5));
            Assert.False(AuthProvider.Instance.CheckAccess((object)6));
            Assert.False(AuthProvider.Instance.CheckAccess((string)null));
            Assert.False(AuthProvider.Instance.CheckAccess(""));
            Assert.False(AuthProvider.Instance.CheckAccess((object)null));
        }
    }
}
