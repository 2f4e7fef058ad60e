/*
 * Generates C# source text for observable model classes that mirror the public properties of a
 * given type. It does the same for every complex type those properties use, transitively. Generate
 * builds the top-level class, then drains ClassesToCreateQueue, which BuildClassBody fills with
 * each property type, or list element type, judged complex. ClassesCreated records the names
 * already emitted, so a type reached repeatedly or through a cycle yields one class. The queue and
 * the set are public fields that persist across Generate calls on the same instance, so a later
 * call skips names that an earlier call already produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TelraVan.WebRecorder;

namespace TelraVan.Utils
{
    public class ClassToModelGenerator
    {
        /// <summary>
        /// Each generated class starts with this remark; the trailing newline puts the class
        /// declaration on its own line.
        /// </summary>
        public readonly String GENERIC_CLASS_REMARK = String.Concat(@"/// !!!IMPORANT!!! This class is generated, don't change it. use the appropriate place for changes (like the partial class *.p)", Environment.NewLine);

        /// <summary>
        /// Holds types that have been found but not yet generated. Because it is first-in
        /// first-out, output is breadth-first: the top class, then its direct property types, then
        /// theirs.
        /// </summary>
        public Queue<Type> ClassesToCreateQueue = new Queue<Type>();

        /// <summary>
        /// Keyed on the generated class name (type name plus "Model"), not on the Type itself, so
        /// types that share a simple name in different namespaces produce one class.
        /// </summary>
        public HashSet<string> ClassesCreated = new HashSet<string>();

        /// <summary>
        /// Empty results from already-created classes are dropped, so the array is empty if
        /// classType was generated by an earlier call on this instance.
        /// </summary>
        public string[] Generate(Type classType)
        {
            List<string> modelClassesDefinition = new List<string>();
            string topLevelModel = BuildClass(classType);
            if (!String.IsNullOrEmpty(topLevelModel))
            {
                modelClassesDefinition.Add(topLevelModel);
            }

            // The loop ends because each type's name enters ClassesCreated the first time it is
            // built. Revisiting that type returns empty and enqueues nothing more.
            while (ClassesToCreateQueue.Count > 0)
            {
                var currType = ClassesToCreateQueue.Dequeue();
                var classCode = BuildClass(currType);
                if (!String.IsNullOrEmpty(classCode))
                {
                    modelClassesDefinition.Add(classCode);
                }
            }

            return modelClassesDefinition.ToArray();
        }

        private string BuildClass(Type classType)
        {
            var className = classType.Name + "Model";
            if (ClassesCreated.Contains(className))
            {
                return String.Empty;
            }

            StringBuilder modelClassCode = new StringBuilder();
            modelClassCode.AppendLine(GENERIC_CLASS_REMARK +
                                      "public class " + className + " : ObservableObject");
            modelClassCode.AppendLine("{");
            // Type.GetProperties returns the public properties, including inherited ones.
            PropertyInfo[] classProperties = classType.GetProperties();
            var classBody = BuildClassBody(classProperties);
            modelClassCode.Append(classBody);
            modelClassCode.AppendLine("}");
            // The name is recorded only after the body is built. A type with a property of its own
            // type enqueues itself here, then is skipped when dequeued, because its name is
            // recorded by then.
            this.ClassesCreated.Add(className);

            return modelClassCode.ToString();
        }

        private string BuildClassBody(PropertyInfo[] classProperties)
        {
            string classBody = "";
            foreach (PropertyInfo prop in classProperties)
            {
                string propFieldName = GetPrivateFieldName(prop.Name);
                string propName = prop.Name;
                string propFieldType = GetPropType(prop.PropertyType);

                // Example: List<Int32> is complex but its element is not, so nothing is queued.
                // List<Address> queues Address, and a plain Address property queues Address.
                // Dictionary<String, Int32> is not complex, so it is emitted as written and
                // nothing is queued.
                if (IsComplexType(prop.PropertyType) && (!IsGenericList(prop.PropertyType) || IsGenericListWithComplexType(prop.PropertyType)))
                {
                    if (IsGenericListWithComplexType(prop.PropertyType))
                    {
                        Type instanceOfGeneric = prop.PropertyType.GetGenericArguments().Single();
                        ClassesToCreateQueue.Enqueue(instanceOfGeneric);
                    }
                    else
                    {
                        ClassesToCreateQueue.Enqueue(prop.PropertyType);
                    }
                }
                classBody += BuildCodeForProperty(propFieldType, propFieldName, propName);
            }

            return classBody;
        }

        /// <summary>
        /// The type name arrives in reflection form, for example "Int32?" or
        /// "ObservableCollection&lt;String&gt;". The rewrites turn these into "int?" and
        /// "ObservableCollection&lt;string&gt;".
        /// </summary>
        private string BuildCodeForProperty(string typeName, string propFieldName, string propName)
        {
            // Only whole type names in the type are rewritten, e.g. Int32? gives int?, while a
            // property or model named StringValue keeps its name.
            typeName = Regex.Replace(typeName, @"\bInt32\b", "int");
            typeName = Regex.Replace(typeName, @"\bString\b", "string");
            typeName = Regex.Replace(typeName, @"\bBoolean\b", "bool");
            typeName = Regex.Replace(typeName, @"\bObject\b", "object");
            StringBuilder propertyCode = new StringBuilder();
            propertyCode.AppendLine(String.Format("   private {0} {1};", typeName, propFieldName));
            propertyCode.AppendLine();
            propertyCode.AppendLine(String.Format("   public {0} {1}", typeName, propName));
            propertyCode.AppendLine("   {");
            // Doubled braces in the format strings produce literal braces in the generated code.
            propertyCode.AppendLine(String.Format("       set {{ Set(() => {0}, ref {1}, value); }}", propName, propFieldName));
            propertyCode.AppendLine(String.Format("       get {{ return {0}; }}", propFieldName));
            propertyCode.AppendLine("   }");
            propertyCode.AppendLine();

            return propertyCode.ToString();
        }

        /// <summary>
        /// Example: List&lt;Address&gt; gives "ObservableCollection&lt;AddressModel&gt;",
        /// List&lt;Int32&gt; gives "ObservableCollection&lt;Int32&gt;", and an Address property
        /// gives "AddressModel". A non-list type that is not complex keeps its source name, such as
        /// "DateTime".
        /// </summary>
        private string GetPropType(Type propertyType)
        {
            string typeName = GetSourceTypeName(propertyType);
            if (IsGenericList(propertyType))
            {
                typeName = "ObservableCollection";
                string innerType = propertyType.GetGenericArguments().Single().Name;
                if (IsGenericListWithComplexType(propertyType))
                {
                    typeName = $"{typeName}<{innerType}Model>";
                }
                else
                {
                    typeName = $"{typeName}<{innerType}>";
                }
            }
            else if (IsComplexType(propertyType))
            {
                typeName = typeName + "Model";
            }

            return typeName;
        }

        /// <summary>
        /// The type as C# source writes it: Nullable`1 of Int32 gives Int32?, Dictionary`2 of
        /// String and Int32 gives Dictionary&lt;String, Int32&gt;.
        /// </summary>
        private string GetSourceTypeName(Type type)
        {
            // Nullable is checked first; it is itself generic, so otherwise it would print as
            // "Nullable<Int32>" instead of "Int32?".
            if (Nullable.GetUnderlyingType(type) != null)
            {
                return GetSourceTypeName(Nullable.GetUnderlyingType(type)) + "?";
            }
            if (!type.IsGenericType)
            {
                return type.Name;
            }
            // IndexOf('`') cuts the arity suffix that reflection appends, for example "`2" in
            // "Dictionary`2". Type arguments are formatted recursively.
            return type.Name.Substring(0, type.Name.IndexOf('`')) + "<" + String.Join(", ", type.GetGenericArguments().Select(GetSourceTypeName)) + ">";
        }

        private string GetPrivateFieldName(string propertyName)
        {
            // Lowercases only the first character and prefixes an underscore, so "FirstName"
            // becomes "_firstName".
            return String.Concat("_", propertyName[0].ToString().ToLowerInvariant()[0].ToString(), propertyName.Remove(0, 1));
        }

        private bool IsComplexType(Type type)
        {
            // Any reference type other than String, Object, an array or a generic type that is not
            // a list counts as complex, so interfaces are also treated as models.
            return !type.IsValueType && type.Name != "String" && type.Name != "Object" && !type.IsArray && (!type.IsGenericType || IsGenericList(type));
        }

        /// <summary>
        /// Only generic types that implement the non-generic IList count. List&lt;T&gt; and
        /// ObservableCollection&lt;T&gt; qualify, while HashSet&lt;T&gt;, IEnumerable&lt;T&gt; and
        /// IList&lt;T&gt; itself do not, because none of them implements IList.
        /// </summary>
        private bool IsGenericList(Type propertyType)
        {
            if (!propertyType.IsGenericType)
            {
                return false;
            }

            foreach (Type propInterface in propertyType.GetInterfaces())
            {
                if (propInterface == typeof(System.Collections.IList))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsGenericListWithComplexType(Type type)
        {
            if (IsGenericList(type))
            {
                // Single expects exactly one type argument, as in List<T>.
                Type t = type.GetGenericArguments().Single();
                return IsComplexType(t);

            }
            return false;
        }
    }
}
