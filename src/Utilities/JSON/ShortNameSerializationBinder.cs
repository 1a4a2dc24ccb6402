using System;
using System.Linq;
using System.Runtime.Serialization;

namespace CustomerShop.Domain.Utilities.JSON
{
    /// <summary>
    /// Writes subclasses of T by their short type name and binds that name back to the subclass
    /// in T's assembly. Other types keep their full names.
    /// </summary>
    public class ShortNameSerializationBinder<T> : SerializationBinder
    {
        public override void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            if (typeof(T).IsAssignableFrom(serializedType))
            {
                assemblyName = null;
                typeName = serializedType.Name;
            }
            else
            {
                assemblyName = serializedType.Assembly.FullName;
                typeName = serializedType.FullName;
            }
        }

        public override Type BindToType(string assemblyName, string typeName)
        {
            if (string.IsNullOrEmpty(assemblyName))
                return typeof(T).Assembly.GetTypes().Single(t => t.Name == typeName && typeof(T).IsAssignableFrom(t));

            return Type.GetType(typeName + ", " + assemblyName, true);
        }
    }
}
