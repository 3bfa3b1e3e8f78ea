/*
 * Finds substitutes for the selected day and sends them an enquiry. The constructor lists the
 * sender factories, picks the first and takes the selected date. CreateSender builds Sender from
 * the chosen factory, LoadAvailableSubstitutes fills Candidates, ConstructSearchText summarises
 * the search, and Send passes on the checked candidates. Send needs a Sender created beforehand.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dapper;
using Fennotor.WorkPlan.Common.Extensions;
using Fennotor.WorkPlan.SubstituteCandidate;
using Fennotor.WorkPlan.SubstituteCandidate.Models;
using Fennotor.WorkPlan.UserInterfaces.Main.Selection;

namespace Fennotor.WorkPlan.UserInterfaces.Main.ViewModels
{
    /// <summary>
    /// Finds the substitute candidates of the selected order (or of the orders the selected
    /// employee works on that day) who have no planned hours on the day, and sends the checked
    /// ones an enquiry through the chosen sender.
    /// </summary>
    public class SubstituteCandidateViewModel : ViewModelBase
    {
        private readonly IConnectionFactory connectionFactory;
        private readonly ISelection selection;
        private ISubstituteEnquirySender sender;
        private IList<Candidate> candidates = new List<Candidate>();
        private string searchText;

        public SubstituteCandidateViewModel(IConnectionFactory connectionFactory, ISelection selection, SubstituteEnquirySenderLocator senderLocator)
        {
            this.connectionFactory = connectionFactory;
            this.selection = selection;
            SenderFactories = senderLocator.GetSubstituteEnquirySenders();
            // FirstOrDefault yields null when no sender exists, and CreateSender then leaves
            // Sender null.
            SelectedSenderFactory = SenderFactories.FirstOrDefault();
            // The time part of the selection is dropped, so the date matches row dates in the
            // query.
            Date = selection.ActiveSelection.Date.Date;
        }

        public ISubstituteEnquirySenderFactory[] SenderFactories { get; }
        public ISubstituteEnquirySenderFactory SelectedSenderFactory { get; set; }
        public DateTime Date { get; set; }

        public ISubstituteEnquirySender Sender
        {
            get { return sender; }
            private set
            {
                Set(ref sender, value);
                // The second call names ConfigurationPage, because that property is derived from
                // Sender.
                Set(ref sender, value, nameof(ConfigurationPage));
            }
        }

        /// <summary>
        /// Null when there is no sender or the sender offers no configuration UI.
        /// </summary>
        public object ConfigurationPage => (Sender as ISubstituteEnquirySenderConfiguartionUI)?.ConfigurationPage;

        public IList<Candidate> Candidates
        {
            get { return candidates; }
            private set { Set(ref candidates, value); }
        }

        public string SearchText
        {
            get { return searchText; }
            private set { Set(ref searchText, value); }
        }

        public void CreateSender()
        {
            Sender = SelectedSenderFactory?.CreateSender();
        }

        public void LoadAvailableSubstitutes()
        {
            using (var connection = connectionFactory.OpenConnection())
            {
                // In order mode the links of @GroupRef itself are used; in employee mode the links
                // of every order that employee has a row on Date are used, and the employee is
                // excluded. Anyone with a row of positive Amount on Date in any plan is excluded.
                // The LEFT JOIN keeps employees without a name row, with null contact fields.
                Candidates = connection.Query<Candidate>(@"SELECT e.EmployeeNumber AS EmployeeRef, n.Name AS EmployeeName, n.Address1, n.Address2, n.PostalCode, n.City, n.MobilePhone, n.Email
FROM c..tl_Employee AS e
LEFT JOIN c..c_Name AS n ON n.ID = e.NameID
WHERE e.EmployeeNumber IN (SELECT EmployeeRef FROM t.[WorkPlan].[SubstituteCandidateLinks] WHERE OrderRef IN (
        SELECT @GroupRef WHERE @ByOrder = 1
        UNION SELECT wp.OrderRef FROM t.[WorkPlan].[Rows] AS r INNER JOIN t.[WorkPlan].[WorkPlans] AS wp ON wp.Id = r.WorkPlanRef
        WHERE @ByOrder = 0 AND wp.EmployeeRef = @GroupRef AND r.[Date] = @Date))
    AND (@ByOrder = 1 OR e.EmployeeNumber <> @GroupRef)
    AND NOT EXISTS(SELECT * FROM t.[WorkPlan].[Rows] AS r INNER JOIN t.[WorkPlan].[WorkPlans] AS wp ON wp.Id = r.WorkPlanRef
        WHERE wp.EmployeeRef = e.EmployeeNumber AND r.[Date] = @Date AND r.Amount > 0)
ORDER BY n.Name;", new { selection.ActiveSelection.GroupRef, ByOrder = selection.GroupMode == GroupMode.Order, Date }).ToList();
            }
        }

        public void ConstructSearchText()
        {
            // The mode prints by enum name and the date in the current culture's short format,
            // e.g. "Order 500, <date>: 3".
            SearchText = string.Format(CultureInfo.CurrentCulture, "{0} {1}, {2:d}: {3}", selection.GroupMode, selection.ActiveSelection.GroupRef, Date, Candidates.Count);
        }

        public void ToggleSelectedCandidates()
        {
            // Each candidate is flipped on its own, so a mixed selection becomes its inverse
            // rather than all checked.
            foreach (var candidate in Candidates)
                candidate.IsSelected = !candidate.IsSelected;
        }

        public void Send()
        {
            // Only checked candidates go out, copied into new SubstituteEnquiryModel objects, so
            // the sender never receives the Candidate instances.
            Sender.Send(Candidates.Where(c => c.IsSelected).Select(c => new SubstituteEnquiryModel
            {
                EmployeeRef = c.EmployeeRef,
                EmployeeName = c.EmployeeName,
                Address1 = c.Address1,
                Address2 = c.Address2,
                PostalCode = c.PostalCode,
                City = c.City,
                MobilePhone = c.MobilePhone,
                Email = c.Email
            }).ToList());
        }

        /// <summary>
        /// Adds a check box state to the enquiry model. PropertyChanged is raised on every
        /// assignment, even when the value does not change.
        /// </summary>
        public class Candidate : SubstituteEnquiryModel, System.ComponentModel.INotifyPropertyChanged
        {
            private bool isSelected;

            public bool IsSelected
            {
                get { return isSelected; }
                set
                {
                    isSelected = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        }
    }
}
