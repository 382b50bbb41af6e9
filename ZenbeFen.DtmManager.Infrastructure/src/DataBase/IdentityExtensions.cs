/*
 * Finds an entity's identity column name: the first public property marked with IdAttribute,
 * looked up by reflection on a given type or on an object's runtime type.
 */
using System;
using System.Linq;
using System.Reflection;
using ZenbeFen.DtmManager.Interfaces.DataBaseStructure;

namespace ZenbeFen.DtmManager.Infrastructure.DataBase
{
    public static class IdentityExtensions
    {
        public static string GetIdColumnName(this object value)
        {
            return GetIdColumnName(value.GetType());
        }

        public static string GetIdColumnName(this Type t)
        {
            var publicProperties = t.GetProperties();
            var idProps = publicProperties.Where(prop => prop.IsDefined(typeof(IdAttribute)));
            var properties = idProps as PropertyInfo[] ?? idProps.ToArray();
            if (properties.Any())
            {
                return properties.First().Name;
            }
            // A type with no marked property throws here instead of returning null.
            throw new ArgumentException(@"Id column should be defined in the entity of type:" + t);
        }
    }
}
