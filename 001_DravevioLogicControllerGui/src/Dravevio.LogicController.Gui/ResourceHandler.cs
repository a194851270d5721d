/*
 * Reads a string property of a resource class and formats it with String.Format, in the current
 * culture or in the invariant culture. The property is found either from a "Type.Property" name
 * through reflection or from a member-access lambda. The declaring type's static Culture property,
 * if present, is switched to invariant for NeutralText and then restored. StackWalker finds a type
 * by simple name, first in the calling assembly and then in the assemblies of methods on the call
 * stack.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Dravevio.LogicController.Gui
{
    public class ResourceHandler 
    {
        private readonly Func<string> _getter;
        private readonly PropertyInfo _cultureProperty;

        /// <summary>
        /// Initializes a new instance of class <see cref="ResourceHandler"/>
        /// </summary>
        /// <param name="simpleTypeDescriptor">type name followed by dot followed by property name, e. g. "DownloadText.EmptyMessage"</param>
        public ResourceHandler(string simpleTypeDescriptor) 
        {
            // Only the first two dot-separated parts are used. For example,
            // "DownloadText.EmptyMessage" gives type "DownloadText" and property "EmptyMessage".
            // Without a dot, indexing the second part throws.
            var typeDescriptor = simpleTypeDescriptor.Split(new[]
                {
                    '.'
                });
            // Searches up to 20 stack frames. If no type matches, WalkUp returns null and the
            // GetProperty call throws.
            var info = new StackWalker().WalkUp(20, typeDescriptor[0])
                                        .GetProperty(typeDescriptor[1], BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            _getter = () => (string) info.GetValue(null, null);
            // Stays null when the type has no Culture property; the Culture accessor then reads
            // null and ignores writes.
            _cultureProperty = info.DeclaringType.GetProperty("Culture", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
        }

        public ResourceHandler(Expression<Func<string>> getter) 
        {
            // The lambda body must be a member access such as () => DownloadText.EmptyMessage; any
            // other shape makes the cast throw.
            _cultureProperty = ((MemberExpression) ((LambdaExpression) getter).Body).Member.DeclaringType
                                  .GetProperty("Culture", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            _getter = getter.Compile();
        }

        public string FormatLocalized(params object[] args)
        {
            return String.Format(LocalizedText, args);
        }

        public string FormatNeutral(params object[] args)
        {
            return String.Format(NeutralText, args);
        }

        /// <summary>
        /// Each call builds a new handler and therefore compiles the expression again.
        /// </summary>
        public static string FormatLocalized(Expression<Func<String>> getter, params object[] args)
        {
            return new ResourceHandler(getter).FormatLocalized(args);
        }

        public static string FormatNeutral(Expression<Func<String>> getter, params object[] args)
        {
            return new ResourceHandler(getter).FormatNeutral(args);
        }


        public string LocalizedText {
            get {
                return _getter.Invoke();
            }
        }

        private CultureInfo Culture
        {
            get { return _cultureProperty != null ? (CultureInfo)_cultureProperty.GetValue(null, new object[] {}) : null; }
            set { if (_cultureProperty != null) _cultureProperty.SetValue(null, value, new object[] {}); }
        }

        /// <summary>
        /// The Culture property is static, so the invariant culture is set on the whole resource
        /// class while the getter runs. The finally block restores the previous culture even if the
        /// getter throws.
        /// </summary>
        public string NeutralText 
        {
            get
            {
                var originCulture = Culture;
                try 
                {
                    Culture = CultureInfo.InvariantCulture;
                    return _getter.Invoke();
                }
                finally 
                {
                    Culture = originCulture;
                }
            }
        }

        public class StackWalker
        {
            private readonly int _initialSkipFrames;

            public StackWalker(int initialSkipFrames = 0)
            {
                _initialSkipFrames = initialSkipFrames;
            }

            /// <summary>
            /// Matches on the simple type name only, ignoring namespaces, and returns the first
            /// hit. Frames are counted from _initialSkipFrames, and frame 0 is WalkUp itself.
            /// Returns null if no assembly in the searched frames holds the name.
            /// </summary>
            public Type WalkUp(int maxRecursions, string name)
            {
                var searchTypeInCallingAssembly = Assembly.GetCallingAssembly().GetTypes().FirstOrDefault(type => type.Name == name);
                if (searchTypeInCallingAssembly != null)
                {
                    return searchTypeInCallingAssembly;
                }
                Type foundType;
                for (var i = 0; i < maxRecursions; i++)
                {
                    var frame = new StackFrame(_initialSkipFrames + i);
                    var method = frame.GetMethod();
                    foundType = Assembly.GetAssembly(method.DeclaringType).GetTypes().FirstOrDefault(iType => iType.Name == name);
                    if (foundType != null)
                    {
                        return foundType;
                    }
                }
                return null;
            }
        }
    }
}
