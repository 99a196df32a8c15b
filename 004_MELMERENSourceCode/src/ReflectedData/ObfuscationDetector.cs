/*
 * Performs two independent checks. For an assembly, it scans the custom attribute data for one
 * whose type name equals a fixed marker name. It caches the yes or no answer per assembly in a
 * static table under a lock, so each assembly is scanned at most once. For a string, it tests
 * whether the name has the mangled shape. A null assembly or a null name yields false.
 */
using System;
using System.Collections;
using System.Reflection;

namespace MELMEREN.SourceCode.ReflectedData {
    public sealed class ObfuscationDetector {
        private ObfuscationDetector() { }

        private static Hashtable hashtable = new Hashtable();

        public static bool Detect(Assembly assembly) {
            lock(hashtable.SyncRoot) {
                if(assembly != null) {
                    // A missing key reads as null, so a cached boxed false still counts as a hit
                    // and skips the scan.
                    if(hashtable[assembly] != null)
                        return (bool)hashtable[assembly];

                    System.Collections.Generic.IList<CustomAttributeData> attributes = CustomAttributeData.GetCustomAttributes(assembly);
                    if(attributes != null) {
                        foreach(CustomAttributeData customAttribute in attributes) {
                            Type attributeType = customAttribute.Constructor.DeclaringType;
                            if(attributeType.Name == "ProcessedByXenoCode") {
                                hashtable[assembly] = true;
                                return true;
                            }
                        }
                    }
                    // Stored only after the full scan finds no marker; a null assembly is never
                    // cached.
                    hashtable[assembly] = false;
                }
            }

            return false;
        }

        /// <summary>
        /// Detects a mangled name: an 'x' or '_' prefix followed by
        /// 16 lowercase hexadecimal digits.
        /// </summary>
        public static bool Detect(string name) {
            // Example: "x0123456789abcdef" (17 characters) passes; an uppercase 'A' in place of
            // any digit, or any other length, fails.
            if(name != null && name.Length == 17) {
                char firstChar = name[0];
                if(firstChar == 'x' || firstChar == '_') {
                    for(int i = 1, n = name.Length; i < n; i++) {
                        char ch = name[i];
                        if(!(ch >= '0' && ch <= '9') && !(ch >= 'a' && ch <= 'f')) {
                            return false;
                        }
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
