/*
 * Copies property values by name from one object to another through reflection, for any pair of
 * types.
 */
using NLog;
using System;
using System.Linq;
using System.Reflection;

namespace com.milato.cs4outlook.custom.helpers
{
    static class ObjectHelper
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        public static void CopyProperties(this object source, object destination)
        {
            _logger.Trace("Copying source object to destination object...");
            if (source == null || destination == null) throw new ArgumentNullException("Source or/and Destination Objects are null.");

            Type typeDest = destination.GetType();
            Type typeSrc = source.GetType();

            // A pair is copied only when the source property is readable and the destination has a
            // same-named public property. That property needs a non-private, non-static setter
            // whose type accepts the source type, and protected or internal setters still qualify.
            var result =
                from srcProp in typeSrc.GetProperties()
                let targetProperty = typeDest.GetProperty(srcProp.Name)
                where srcProp.CanRead
                      && targetProperty != null
                      && targetProperty.GetSetMethod(true) != null
                      && !targetProperty.GetSetMethod(true).IsPrivate
                      && (targetProperty.GetSetMethod(true).Attributes & MethodAttributes.Static) == 0
                      && targetProperty.PropertyType.IsAssignableFrom(srcProp.PropertyType)
                select new
                {
                    sourceProperty = srcProp,
                    targetProperty = targetProperty
                };

            //map the properties
            foreach (var props in result)
            {
                // No conversion happens here. An int source does not fill a long destination,
                // because IsAssignableFrom is false there, while an object destination accepts any
                // source.
                props.targetProperty.SetValue(destination, props.sourceProperty.GetValue(source, null), null);
            }
        }
    }
}
