/*
 * Generates C# source text for public virtual Convert methods that copy an object graph of source
 * types into destination types whose names add DestinationTypeSuffix. Generate builds the
 * top-level method directly, then drains convertMethodQueue, which BuildInitializeComplexProperty
 * fills while walking complex and list properties, so every nested type gets its own method. List
 * properties queue two entries: an ObservableCollection wrapper and the item-level Convert method
 * that the wrapper calls. The queue and methodsAddedList live on the instance and are never
 * cleared, so a later Generate call on the same instance skips queued methods whose names were
 * already recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelraVan.WebRecorder;

namespace TelraVan.Utils
{
    /// <summary>
    /// Emits C# source for Convert methods that copy one class hierarchy into another whose type
    /// names carry DestinationTypeSuffix.
    /// </summary>
    public class ConvertClassToClassGenerator
    {
        /// <summary>
        /// Appended to source type names to form the destination names of nested complex types and
        /// list items, e.g. suffix Dto and Order gives OrderDto; the top-level destination name
        /// comes from Generate's argument instead.
        /// </summary>
        public string DestinationTypeSuffix
        {
            get; private set;
        }

        /// <summary>
        /// Filled as a side effect of building a method body and drained first-in first-out by
        /// Generate, so nested types are emitted breadth-first. BuildConvertMethod is public, so
        /// calling it directly leaves its entries here for the next Generate call.
        /// </summary>
        private Queue<ConvertMethodParams> convertMethodQueue = new Queue<ConvertMethodParams>();

        /// <summary>
        /// Holds the names of methods already emitted, so each Convert method is written once per
        /// generator instance.
        /// </summary>
        private List<string> methodsAddedList = new List<string>();

        /// <summary>
        /// A null suffix behaves as an empty string under concatenation, so destination names would
        /// then equal source names.
        /// </summary>
        public ConvertClassToClassGenerator(string destinationTypeSuffix)
        {
            this.DestinationTypeSuffix = destinationTypeSuffix;
        }

        /// <summary>
        /// Only destinationType.Name is used; the returned string is every emitted method
        /// concatenated in queue order.
        /// </summary>
        public string Generate(Type sourceType, Type destinationType)
        {
            // The top-level method is added to methodsAddedList, so a nested property of the
            // same source type does not emit it a second time.
            string code = BuildConvertMethod(sourceType, destinationType.Name);
            methodsAddedList.Add("Convert" + sourceType.Name);

            // The loop ends even on recursive type graphs, because a type's properties are walked,
            // and its children queued, only when its method is built, which happens at most once
            // per name.
            while (convertMethodQueue.Count > 0)
            {
                ConvertMethodParams convertMethodParams = convertMethodQueue.Dequeue();

                // List entries produce only the list wrapper; the matching item conversion arrives
                // as a separate queued entry.
                if (convertMethodParams.IsList)
                {
                    // Wrappers are deduplicated by their own name, which combines the property
                    // name and the item type name.
                    if (!methodsAddedList.Contains(convertMethodParams.ListConvertMethod))
                    {
                        code += BuildListInitializationMethod(convertMethodParams);
                        methodsAddedList.Add(convertMethodParams.ListConvertMethod);
                    }
                    continue;
                }

                // Keyed by source type name only, so two destination names for the same source
                // type emit a single method.
                var convertMethodName = "Convert" + convertMethodParams.SourceType.Name;
                if (!methodsAddedList.Contains(convertMethodName))
                {
                    code += Environment.NewLine;
                    // Building this method can enqueue further entries, which the same loop picks
                    // up.
                    code += BuildConvertMethod(convertMethodParams.SourceType, convertMethodParams.DestinationTypeName);
                    methodsAddedList.Add(convertMethodName);
                }
            }

            return code;
        }

        /// <summary>
        /// Returns one full method and queues nested work. Example with suffix Dto: source Order
        /// with Id of Int32 and Customer of Customer, destination OrderDto, gives OrderDto
        /// ConvertOrder(Order order) with a null check, an initializer setting Id = order.Id and
        /// Customer = ConvertCustomer(order.Customer), and a queued Customer to CustomerDto entry.
        /// </summary>
        public string BuildConvertMethod(Type sourceType, string destinationTypeName)
        {
            string sourceTypeName = sourceType.Name;
            string emptyClassSourceParamName = GetInstanceName(sourceTypeName);
            string emptyClassDestinationInstanceName = GetInstanceName(destinationTypeName);

            string code = BuildConvertMethodSignature(sourceType, destinationTypeName, emptyClassSourceParamName);
            code += "   {" + Environment.NewLine;
            // Value types, String and Object are returned unchanged; other types get a null check
            // and an object initializer.
            code += IsAssignableType(sourceType)
                        ? BuildConvertPrimitiveTypeMethodBody(emptyClassSourceParamName)
                        : BuildConvertComplexMethodBody(emptyClassSourceParamName, sourceType, destinationTypeName, emptyClassDestinationInstanceName);
            code += "   }" + Environment.NewLine;

            return code;
        }

        /// <summary>
        /// Identity body, used for example for list items of a simple type: ConvertInt32(Int32
        /// int32) returns int32.
        /// </summary>
        private string BuildConvertPrimitiveTypeMethodBody(string emptyClassSourceParamName)
        {
            return "       return " + emptyClassSourceParamName + ";" + Environment.NewLine;
        }

        private string BuildConvertComplexMethodBody(string emptyClassSourceParamName, Type sourceType, string destinationTypeName, string emptyClassDestinationInstanceName)
        {
            return BuildEmptyInstanceCheck(emptyClassSourceParamName) + Environment.NewLine +
                   BuildInitializeInstance(sourceType, emptyClassSourceParamName, destinationTypeName, emptyClassDestinationInstanceName) + Environment.NewLine +
                   BuildReturnDestinationInstance(emptyClassDestinationInstanceName);
        }

        public string BuildConvertMethodSignature(Type sourceType, string destinationTypeName, string emptyClassSourceParamName)
        {
            // The method name depends only on the source type name, which is why Generate
            // deduplicates by that name.
            return "   public virtual " + destinationTypeName + " Convert" + sourceType.Name + "(" + sourceType.Name + " " + emptyClassSourceParamName + ")" + Environment.NewLine;
        }

        public string BuildEmptyInstanceCheck(string emptyClassSourceParamName)
        {
            // Null input yields null output, which the list wrapper relies on to drop items.
            return "       if (" + emptyClassSourceParamName + " == null)" + Environment.NewLine +
                   "       {" + Environment.NewLine +
                   "           return null;" + Environment.NewLine +
                   "       }" + Environment.NewLine;
        }

        public string BuildInitializeInstance(Type sourceType, string emptyClassSourceParamName, string destinationTypeName, string emptyClassDestinationInstanceName)
        {
            return BuildInitializeInstanceHeader(destinationTypeName, emptyClassDestinationInstanceName) + Environment.NewLine +
                   "       {" + Environment.NewLine +
                   BuildInitializerBody(sourceType.GetProperties(), emptyClassSourceParamName) +
                   "       };" + Environment.NewLine;
        }

        public string BuildInitializeInstanceHeader(string destinationTypeName, string emptyClassDestinationInstanceName)
        {
            // The opening of the object initializer; BuildInitializeInstance adds the braces and
            // the closing semicolon.
            return "       var " + emptyClassDestinationInstanceName + " = new " + destinationTypeName + "()";
        }

        public string BuildInitializerBody(PropertyInfo[] sourceProperties, string emptyClassSourceParamName)
        {
            // A type with no public properties yields an empty initializer, so the destination is
            // created with its defaults.
            if (sourceProperties.Length == 0)
            {
                return string.Empty;
            }

            var code = string.Empty;
            // Properties come from GetProperties, and each initializer line ends in a comma, which
            // C# object initializers accept after the last entry too.
            foreach (var sourceProperty in sourceProperties)
            {
                code += BuildInitializeProperty(emptyClassSourceParamName, sourceProperty);
            }

            return code;
        }

        public string BuildInitializeProperty(string emptyClassSourceParamName, PropertyInfo sourceProperty)
        {
            if (IsAssignableType(sourceProperty.PropertyType))
            {
                return BuildInitializeAssignableProperty(emptyClassSourceParamName, sourceProperty);
            }

            return BuildInitializeComplexProperty(emptyClassSourceParamName, sourceProperty);
        }

        public string BuildInitializeComplexProperty(string emptyClassSourceParamName, PropertyInfo sourceProperty)
        {
            Type propType = sourceProperty.PropertyType;
            // The list method is named after the property and item type, e.g. property Lines of
            // OrderLine gives ConvertLinesOfOrderLine, so each item type gets its own method.
            var listConvertMethodName = "Convert" + sourceProperty.Name;
            if (IsGenericList(propType))
            {
                // Single throws unless the list type has exactly one generic argument.
                Type itemType = propType.GetGenericArguments().Single();
                listConvertMethodName += "Of" + itemType.Name;
                // The wrapper entry carries names only and leaves SourceType null, so Generate
                // handles it solely in its IsList branch.
                convertMethodQueue.Enqueue(new ConvertMethodParams()
                {
                    IsList = true,
                    ElementType = itemType,
                    SourcePropertyName = sourceProperty.Name,
                    ItemConvertMethod = "Convert" + itemType.Name,
                    ListConvertMethod = listConvertMethodName
                });
                // The item conversion is queued too; for simple items this emits an identity
                // Convert method, e.g. ConvertInt32.
                convertMethodQueue.Enqueue(new ConvertMethodParams()
                {
                    SourceType = itemType,
                    DestinationTypeName = IsAssignableType(itemType) ? itemType.Name : itemType.Name + DestinationTypeSuffix
                });
                // Emits the property assignment that calls the list wrapper, e.g. Lines =
                // ConvertLinesOfOrderLine(order.Lines).
                return "           " + sourceProperty.Name + " = " + listConvertMethodName + "(" + emptyClassSourceParamName + "." + sourceProperty.Name + ")," + Environment.NewLine;
            }

            // Every non-list complex property is queued with the suffixed destination name,
            // whatever the real destination property type is.
            convertMethodQueue.Enqueue(new ConvertMethodParams()
            {
                SourceType = sourceProperty.PropertyType,
                DestinationTypeName = sourceProperty.PropertyType.Name + DestinationTypeSuffix
            });
            return "           " + sourceProperty.Name + " = Convert" + sourceProperty.PropertyType.Name + "(" + emptyClassSourceParamName + "." + sourceProperty.Name + ")," + Environment.NewLine;
        }

        /// <summary>
        /// Example with suffix Dto and property Lines of OrderLine: parameter lines, local
        /// collection linesDto, loop variable currInLines, and each item goes through
        /// ConvertOrderLine; items that convert to null are not added.
        /// </summary>
        public string BuildListInitializationMethod(ConvertMethodParams methodParams)
        {
            Type elementType = methodParams.ElementType;
            // Must match the DestinationTypeName given to the item entry in
            // BuildInitializeComplexProperty, since the collection holds what the item method
            // returns.
            var itemTypeName = IsAssignableType(elementType) ? elementType.Name : elementType.Name + DestinationTypeSuffix;
            var sourcePropertyName = methodParams.SourcePropertyName;
            var sourcePropertyInstanceName = GetInstanceName(sourcePropertyName);
            var containerConvertMethodName = methodParams.ListConvertMethod;
            var itemConvertMethodName = methodParams.ItemConvertMethod;
            var newListInstanceName = sourcePropertyInstanceName + DestinationTypeSuffix;
            var currentSourceItemName = "currIn" + sourcePropertyName;

            // The emitted list method takes List<T>, so list properties of other IList types will
            // not match its parameter.
            return "   public virtual ObservableCollection<" + itemTypeName + "> " + containerConvertMethodName + "(List<" + elementType.Name + "> " + sourcePropertyInstanceName + ")" + Environment.NewLine +
                   "   {" + Environment.NewLine +
                   "       if (" + sourcePropertyInstanceName + " == null)" + Environment.NewLine +
                   "       {" + Environment.NewLine +
                   "           return null;" + Environment.NewLine +
                   "       }" + Environment.NewLine +
                   "       " + Environment.NewLine +
                   "       var " + newListInstanceName + " = new ObservableCollection<" + itemTypeName + ">();" + Environment.NewLine +
                   "       foreach(var " + currentSourceItemName + " in " + sourcePropertyInstanceName + ")" + Environment.NewLine +
                   "       {" + Environment.NewLine +
                   "           var " + newListInstanceName + "Item = " + itemConvertMethodName + "(" + currentSourceItemName + ");" + Environment.NewLine +
                   "           if (" + newListInstanceName + "Item != null)" + Environment.NewLine +
                   "           {" + Environment.NewLine +
                   "               " + newListInstanceName + ".Add(" + newListInstanceName + "Item);" + Environment.NewLine +
                   "           }" + Environment.NewLine +
                   "       }" + Environment.NewLine +
                   "       " + Environment.NewLine +
                   "       return " + newListInstanceName + ";" + Environment.NewLine +
                   "   }" + Environment.NewLine;
        }

        /// <summary>
        /// True only for generic types implementing the non-generic IList, such as List&lt;T&gt; or
        /// ObservableCollection&lt;T&gt;; arrays are not generic, and a generic collection without
        /// IList returns false.
        /// </summary>
        private bool IsGenericList(Type propertyType)
        {
            if (!propertyType.IsGenericType)
            {
                return false;
            }

            foreach (var propInterface in propertyType.GetInterfaces())
            {
                if (propInterface == typeof(System.Collections.IList))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Plain assignment, so arrays and non-list generic collections end up shared by reference
        /// between source and destination.
        /// </summary>
        public string BuildInitializeAssignableProperty(string emptyClassSourceParamName, PropertyInfo sourceProperty)
        {
            return "           " + sourceProperty.Name + " = " + emptyClassSourceParamName + "." + sourceProperty.Name + "," + Environment.NewLine;
        }

        public string BuildReturnDestinationInstance(string emptyClassDestinationInstanceName)
        {
            return "       return " + emptyClassDestinationInstanceName + ";" + Environment.NewLine;
        }

        private string GetInstanceName(string typeName)
        {
            // Lowercases the first letter to make a local name, e.g. Order gives order; throws on
            // an empty string.
            return typeName[0].ToString().ToLowerInvariant()[0].ToString() + typeName.Remove(0, 1);
        }

        /// <summary>
        /// Interfaces and abstract classes fail this test, so they get a Convert method that
        /// creates the suffixed type name.
        /// </summary>
        private bool IsAssignableType(Type type)
        {
            // These types, arrays and generic types that are not lists are copied by plain
            // assignment; every other type is converted recursively.
            return type.IsValueType || type.Name == "String" || type.Name == "Object" || type.IsArray || type.IsGenericType && !IsGenericList(type);
        }
    }

    /// <summary>
    /// One queue entry in one of two shapes: list wrappers set IsList, ElementType,
    /// SourcePropertyName, ItemConvertMethod and ListConvertMethod, while type conversions set only
    /// SourceType and DestinationTypeName.
    /// </summary>
    public class ConvertMethodParams
    {
        public Type SourceType { get; set; }

        public Type ElementType { get; set; }

        public string DestinationTypeName { get; set; }

        public bool IsList { get; set; }

        public string SourcePropertyName { get; set; }

        public string ItemConvertMethod { get; set; }

        public string ListConvertMethod { get; set; }
    }
}
