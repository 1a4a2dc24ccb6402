/*
 * Maps SettingChangeCommand for DapperExtensions to the cs.SettingChangeCommands table.
 */
using System.Linq.Expressions;
using CustomerShop.Domain.Areas.Setup.Model;
using DapperExtensions.Mapper;

namespace CustomerShop.Domain.Areas.Setup
{
    public class SettingChangeCommandMapper : ClassMapper<SettingChangeCommand>
    {
        public SettingChangeCommandMapper()
        {
            Schema("cs");
            Table("SettingChangeCommands");

            // Assigned means the Guid set in the constructor is inserted as given, not generated
            // by the database. Mapping it before AutoMap keeps AutoMap from choosing the key by
            // convention.
            Map(i => i.CommandId).Key(KeyType.Assigned);

            AutoMap();
        }
    }
}
