/*
 * Looks up the salesman for one debtor. The query joins the debtor to its related contacts,
 * matches each contact to a salesman by e-mail address and keeps only salesmen with Status 1. The
 * constructor value is compared with the debtor number. Execute returns null when no row matches.
 */
using CustomerShop.Domain.Repositories.Queries;
using Dapper;
using ExtendedTransactions.Business;
using System.Data;
using System.Linq;

namespace CustomerShop.Domain.Areas.Salesmen.Repositories
{
    class SalesmanActiveByIdQuery : IQuery<Salesman>
    {
        readonly string _no;
        public SalesmanActiveByIdQuery(string no)
        {
            _no = no;
        }

        /// <summary>
        /// Dapper maps each aliased column, such as Code, Email or PhoneIp, onto the Salesman
        /// property with that name. Every join is inner, so a debtor with no matching contact or
        /// salesman gives null.
        /// </summary>
        public Salesman Execute(IDbConnection connection)
        {
            // Requires an active salesman in SALG rather than SALGSRAPPORT; the first match is
            // taken.
            return connection.Query<Salesman>(@"
SELECT 
   [Kode] Code
,s.[Navn] Name, s.[E-mail] Email, s.[Mobiltlf] MobilePhone, s.[Status], s.[Telefon] Phone, s.[TelefonIP] PhoneIp, s.[Distrikt] District, s.[Ansvarsniveau] ResponsibilityLevel, s.[MedlemAfGrp] MemberOfGrp
  FROM ew$debitor deb
  inner join [EW$Kontaktrelation] rel on rel.Nummer = deb.nummer and rel.[sammenkæd med tabel]=1
  inner join [EW$Kontakt] k on k.[No_] = rel.[Kontaktnr_]
  inner join [EW$Sælger] s on s.[E-mail] = k.[E-mail]
  WHERE deb.Nummer = @_no AND s.[Status] = 1
  AND 'SALG' IN (select value from dbo.SplitString([MedlemAfGrp],';',1) where len(value)>0)
", new { _no }).FirstOrDefault();
        }
    }
}
