/*
 * Checks AccessProvider against a FakeDb that records each statement and answers through a
 * callback. Without the seller-link setting, or for an admin, order and employee access is
 * read-write and no query runs. With the setting, order access follows whether the order's seller
 * is the user or a supervised user. Accessible user ids come from the function or the link table,
 * depending on a setting, and are queried once per provider.
 */
using System.Linq;
using Fennotor.WorkPlan.Security;
using Xunit;

namespace Fennotor.WorkPlan.Tests
{
    public class SecurityTests
    {
        private static readonly AccessInfo ReadWrite = new AccessInfo { CanRead = true, CanWrite = true };

        /// <summary>
        /// The named setting is set to "1"; FakeLogin's user shows up as id 5 in the statements
        /// below.
        /// </summary>
        private static AccessProvider Provider(FakeDb db, bool admin, string setting = null)
        {
            var settings = new FakeSettings();
            if (setting != null)
                settings[setting] = "1";
            return new AccessProvider(db, settings, new FakeAccess { IsAdmin = admin }, new FakeLogin());
        }

        [Theory]
        [InlineData(false, null)]
        [InlineData(true, "workplan.require_order_seller_link")]
        public void OrderAccess_WithoutTheSellerLinkSettingOrForAnAdmin_IsReadWrite(bool admin, string setting)
        {
            var db = new FakeDb();
            var provider = Provider(db, admin, setting);

            Assert.Equal(ReadWrite, provider.GetOrderAccess(100));
            Assert.Equal(ReadWrite, provider.GetEmployeeAccess(42));
            Assert.Empty(db.Statements);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OrderAccess_WithTheSellerLinkSetting_FollowsTheOrdersSeller(bool sellerIsSupervised)
        {
            // The supervisor-link query answers 8 and 9. Any other query answers 1 when the seller
            // is supervised and null otherwise, which yields an empty AccessInfo.
            var db = new FakeDb { Answer = (sql, args) => sql.Contains("SupervisorUserLinks") ? new[] { 8, 9 } : sellerIsSupervised ? (object)1 : null };

            var access = Provider(db, false, "workplan.require_order_seller_link").GetOrderAccess(100);

            Assert.Equal(sellerIsSupervised ? ReadWrite : new AccessInfo(), access);
            // Statements[1] is the seller query, limited to user 5 and subordinates 8 and 9 and
            // bound to order 100.
            Assert.Contains("Bruker_ID IN (5,8,9)", db.Statements[1].Sql);
            Assert.Equal(new object[] { 100 }, db.Statements[1].Args);
        }

        [Theory]
        [InlineData(true, "fn_GetSubordinateUserIds")]
        [InlineData(false, "SupervisorUserLinks")]
        public void AccessibleUserIds_AreTheUserAndSubordinates_KeptFiveMinutes(bool inheritance, string source)
        {
            var db = new FakeDb { Answer = (sql, args) => new[] { 8 } };
            var provider = Provider(db, false, inheritance ? "workplan.enable_supervisor_access_inheritance" : null);

            Assert.Equal(new[] { 5, 8 }, provider.GetAccessibleUserIds());
            // The second call is served without a new statement, so Single below holds.
            Assert.Equal(new[] { 5, 8 }, provider.GetAccessibleUserIds());
            // The inheritance setting picks fn_GetSubordinateUserIds, otherwise
            // SupervisorUserLinks. Either way the user id 5 is the argument and comes first in the
            // result.
            Assert.Contains(source, db.Statements.Single().Sql);
            Assert.Equal(new object[] { 5 }, db.Statements.Single().Args);
        }
    }
}
