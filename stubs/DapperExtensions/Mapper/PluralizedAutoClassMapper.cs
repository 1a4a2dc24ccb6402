// Replaces DapperExtensions.Mapper's PluralizedAutoClassMapper<T>: the default map, table named by the plural of the class.
namespace DapperExtensions.Mapper
{
    public class PluralizedAutoClassMapper<T> : ClassMapper<T> where T : class
    {
        public PluralizedAutoClassMapper()
        {
            Table(Pluralize(typeof(T).Name));
            AutoMap();
        }

        // Setting gives Settings, Category Categories, Address Addresses.
        static string Pluralize(string name)
        {
            if (name.EndsWith("y") && name.Length > 1 && "aeiou".IndexOf(name[name.Length - 2]) < 0)
                return name.Substring(0, name.Length - 1) + "ies";
            if (name.EndsWith("s") || name.EndsWith("x") || name.EndsWith("z") || name.EndsWith("ch") || name.EndsWith("sh"))
                return name + "es";
            return name + "s";
        }
    }
}
