/*
 * Lists the salesmen reachable through at least one debtor's contact. The query joins debtors to
 * contact relations, then to contacts, then to salesmen matched by e-mail. ToList turns Dapper's
 * result into the List that the IQuery contract requires.
 */
using CustomerShop.Domain.Repositories.Queries;
using Dapper;
using ExtendedTransactions.Business;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CustomerShop.Domain.Areas.Salesmen.Repositories
{
    class SalesmanListQuery : IQuery<List<Salesman>>
    {
        /// <summary>
        /// Salesmen not linked by e-mail to any debtor's contact are left out. When nothing
        /// matches, the result is an empty list, not null.
        /// </summary>
        public List<Salesman> Execute(IDbConnection connection)
        {
            // Only active salesmen in group SALGSRAPPORT; MedlemAfGrp is a semicolon-separated
            // list. A salesman linked to several debtors is listed once.
            return connection.Query<Salesman>(@"SELECT DISTINCT
   s.[Kode] Code
,s.[Navn] Name, s.[E-mail] Email, s.[Mobiltlf] MobilePhone, s.[Status], s.[Telefon] Phone, s.[TelefonIP] PhoneIp, s.[Distrikt] District, s.[Ansvarsniveau] ResponsibilityLevel, s.[MedlemAfGrp] MemberOfGrp
  FROM ew$debitor deb
  inner join [EW$Kontaktrelation] rel on rel.Nummer = deb.nummer and rel.[sammenkæd med tabel]=1
  inner join [EW$Kontakt] k on k.[No_] = rel.[Kontaktnr_]
  inner join [EW$Sælger] s on s.[E-mail] = k.[E-mail]
  WHERE [Status] = 1 
  AND 'SALGSRAPPORT' IN (select value from dbo.SplitString([MedlemAfGrp],';',1) where len(value)>0)"
                ).ToList();
        }
    }
}
