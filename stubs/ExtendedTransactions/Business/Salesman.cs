// Replaces ExtendedTransactions.Business.Salesman: the salesman row of the ERP that Salesmen/Repositories select.
namespace ExtendedTransactions.Business
{
    public class Salesman
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public string MobilePhone { get; set; }

        // 1 is active.
        public int Status { get; set; }

        public string Phone { get; set; }

        public string PhoneIp { get; set; }

        public string District { get; set; }

        public int ResponsibilityLevel { get; set; }

        // The groups, separated by semicolons, e.g. "SALG;SALGSRAPPORT".
        public string MemberOfGrp { get; set; }
    }
}
