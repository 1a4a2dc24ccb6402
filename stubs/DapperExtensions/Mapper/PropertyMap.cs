// Replaces DapperExtensions.Mapper's PropertyMap and KeyType: how one property is stored.
using System.Reflection;

namespace DapperExtensions.Mapper
{
    public enum KeyType
    {
        NotAKey,
        // A new Guid is written to the entity when its key is empty on insert.
        Guid,
        Assigned
    }

    public class PropertyMap
    {
        public PropertyMap(PropertyInfo propertyInfo)
        {
            PropertyInfo = propertyInfo;
            ColumnName = propertyInfo.Name;
        }

        public PropertyInfo PropertyInfo { get; }

        public string Name => PropertyInfo.Name;

        public string ColumnName { get; private set; }

        public KeyType KeyType { get; private set; }

        public bool Ignored { get; private set; }

        // Read, never written.
        public bool IsReadOnly { get; private set; }

        public PropertyMap Column(string columnName)
        {
            ColumnName = columnName;
            return this;
        }

        public PropertyMap Key(KeyType keyType)
        {
            KeyType = keyType;
            return this;
        }

        public PropertyMap Ignore()
        {
            Ignored = true;
            return this;
        }

        public PropertyMap ReadOnly()
        {
            IsReadOnly = true;
            return this;
        }
    }
}
