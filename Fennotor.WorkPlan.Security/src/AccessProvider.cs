/*
 * Computes read, write and delete permissions for employees and orders from settings, the current
 * user's admin flag and supervisor links held in the database. Order access starts as read and
 * write; when the seller-link setting is on and the user is not an admin, both are withdrawn
 * unless the order's seller belongs to a user from GetAccessibleUserIds. That list holds the
 * logged-in user plus supervised users, and it is cached on the instance for five minutes.
 */
using Fennotor.Connections.Extensions;
using Fennotor.WorkPlan.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fennotor.WorkPlan.Security
{
    public class AccessProvider : IAccessProvider
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly ISettingsRepository settings;
        private readonly IUniAccessInfo uniAccessInfo;
        private readonly IUniLoginInfo uniLoginInfo;

        public AccessProvider(
            IConnectionFactory connectionFactory,
            ISettingsRepository settings,
            IUniAccessInfo uniAccessInfo,
            IUniLoginInfo uniLoginInfo)
        {
            this.connectionFactory = connectionFactory;
            this.settings = settings;
            this.uniAccessInfo = uniAccessInfo;
            this.uniLoginInfo = uniLoginInfo;
        }

        // Default implementation
        public AccessInfo GetEmployeeAccess(int employeeNo)
        {
            // Every employee gets read and write but never delete; the number is not consulted.
            return new AccessInfo { CanRead = true, CanWrite = true, CanDelete = false };

        }

        // Default implementation
        public AccessInfo GetOrderAccess(int orderNo)
        {
            AccessInfo access = new AccessInfo { CanRead = true, CanWrite = true, CanDelete = false };

            // Admins, or a disabled setting, keep the defaults without any query.
            if (settings.GetBool("workplan.require_order_seller_link") && !uniAccessInfo.IsAdmin)
            {
                // Neither read or write for such orders
                access.CanRead = false;
                access.CanWrite = false;

                // Accessible only if supervised - also recursively supervised
                var ids = GetAccessibleUserIds().ToList();
                using (var con = connectionFactory.OpenConnection())
                {
                    // A non-null result means the order's Selgernr1 seller has a Bruker_ID in the
                    // list, which always contains at least the current user.
                    if (con.ExecuteScalar(@"
SELECT 1
WHERE EXISTS(
    SELECT *
    FROM c..Selger
    WHERE Nr = (SELECT Selgernr1 FROM c..ORDRE WHERE Ordrenr = @0)
        AND Bruker_ID IN (" + String.Join(",", ids) + @")
    );", orderNo) != null)
                    {
                        access.CanRead = true;
                        access.CanWrite = true;
                    }
                }
            }

            return access;
        }

        public IEnumerable<int> GetAccessibleUserIds()
        {
            // The first call always queries, because the array starts null.
            if (accessibleUserIds != null && accessibleUserIdsExpiry > DateTime.UtcNow)
            {
                return accessibleUserIds;
            }

            using (var con = connectionFactory.OpenConnection())
            {
                // Accessible only if supervised - also recursively supervised
                var supervisedUserIds = settings.GetBool("workplan.enable_supervisor_access_inheritance")
                    ? con.GetList<int>(@"SELECT SubordinateUserId FROM t.[WorkPlan].[fn_GetSubordinateUserIds](@0);", uniLoginInfo.UserId)
                    : con.GetList<int>(@"SELECT SubordinateUserRef FROM t.[WorkPlan].[SupervisorUserLinks] WHERE SupervisorUserRef = @0;", uniLoginInfo.UserId);

                List<int> newAccessibleUserIds = new List<int>();
                // The current user goes first, so access to one's own records survives having no
                // subordinates.
                newAccessibleUserIds.Add(uniLoginInfo.UserId);
                newAccessibleUserIds.AddRange(supervisedUserIds);

                accessibleUserIds = newAccessibleUserIds.ToArray();
                // A query at 12:00 serves cached IDs until 12:05; UTC matches the comparison
                // above.
                accessibleUserIdsExpiry = DateTime.UtcNow + TimeSpan.FromMinutes(5);

                return accessibleUserIds;
            }
        }

        /// <summary>
        /// Per-instance cache filled by GetAccessibleUserIds, with no user key.
        /// </summary>
        private int[] accessibleUserIds;
        private DateTime accessibleUserIdsExpiry;

    }

}
