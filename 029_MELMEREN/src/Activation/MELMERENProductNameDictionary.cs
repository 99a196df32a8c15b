/*
 * Maps product ids to display names. A static constructor fills one shared table before first use.
 * GetProductName looks an id up and throws rather than return nothing. GetCurrentProductName reads
 * the product text of the assembly that holds this class and passes it through the same lookup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace MELMEREN.Activation
{
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    sealed class MELMERENProductNameDictionary
    {
        /// <summary>
        /// Written only by the static constructor and only read afterwards. Keys use the default
        /// comparer, so matching is exact and case-sensitive.
        /// </summary>
        static Dictionary<string, string> productDictionary;

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        static MELMERENProductNameDictionary()
        {
            // Add throws on a duplicate key. An exception here surfaces as a
            // TypeInitializationException, and the class then fails on every later use.
            productDictionary = new Dictionary<string, string>();
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.Baltie3x, MELMEREN.Activation.MELMERENNeutralName.Baltie3x);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.BaltieBeta, MELMEREN.Activation.MELMERENNeutralName.Baltie);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.BaltieDemo, MELMEREN.Activation.MELMERENNeutralName.Baltie);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.BaltieNormal, MELMEREN.Activation.MELMERENNeutralName.Baltie);
            // All RTL Baltie ids map to the Baltie display name, and the RTL Studio ids to the
            // Studio name; only RTLNormal yields the RTL name.
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.RTLBaltie, MELMEREN.Activation.MELMERENNeutralName.Baltie);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.RTLBaltieBeta, MELMEREN.Activation.MELMERENNeutralName.Baltie);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.RTLBaltieDemo, MELMEREN.Activation.MELMERENNeutralName.Baltie);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.RTLNormal, MELMEREN.Activation.MELMERENNeutralName.RTL);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.RTLStudio, MELMEREN.Activation.MELMERENNeutralName.Studio);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.RTLStudioBeta, MELMEREN.Activation.MELMERENNeutralName.Studio);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.SimpleUML, MELMEREN.Activation.MELMERENNeutralName.SimpleUML);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.StudioBeta, MELMEREN.Activation.MELMERENNeutralName.Studio);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.StudioDemo, MELMEREN.Activation.MELMERENNeutralName.Studio);
            productDictionary.Add(MELMEREN.Activation.MELMERENProductId.StudioNormal, MELMEREN.Activation.MELMERENNeutralName.Studio);        
        }

        private MELMERENProductNameDictionary()
        { }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static string GetProductName(string productID)
        {
            if (productID == null)
                throw new ArgumentNullException("productID");
            // Any id that is not a key, including one with different casing, throws
            // ArgumentException instead of returning null.
            if (productDictionary.ContainsKey(productID) == false)
                throw new ArgumentException("productID");
            return productDictionary[productID];
        }

        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public static string GetCurrentProductName()
        {
            // Needs the assembly containing this class to carry an AssemblyProductAttribute whose
            // text is a key. For example, a product of "MELMEREN Baltie 3" returns that same text.
            AssemblyProductAttribute attr = (AssemblyProductAttribute) Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute));
            return GetProductName(attr.Product);
        }

    }
}
