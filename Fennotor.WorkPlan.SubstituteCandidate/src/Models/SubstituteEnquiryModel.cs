/*
 * Flat record of one employee's contact details; the CSV sender passes these records to CsvHelper,
 * which writes their public properties as columns.
 */
namespace Fennotor.WorkPlan.SubstituteCandidate.Models
{
    public class SubstituteEnquiryModel
    {
        public int EmployeeRef { get; set; }
        public string EmployeeName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string PostalCode { get; set; }
        public string City { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
    }
}
