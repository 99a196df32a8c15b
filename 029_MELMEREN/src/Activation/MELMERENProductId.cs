/*
 * String constants naming each product edition, used as lookup keys. They are const, so their text
 * is compiled into every assembly that uses them. The private constructor stops anyone from
 * creating an instance, so members are reached only through the type name.
 */
using System.ComponentModel;

namespace MELMEREN.Activation
{
    /// <summary>
    /// Product ids, used as keys in MELMERENProductNameDictionary. Baltie, Studio and RTL are
    /// second names for values that another constant already holds.
    /// </summary>
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    sealed class MELMERENProductId
    {
        /// <summary>
        /// The same text as the matching display name, so the dictionary maps this id to itself.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string Baltie3x = "MELMEREN Baltie 3";
        /// <summary>
        /// The three Baltie ids differ only in their second-to-last character, so a one-character
        /// slip turns one edition into another.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string BaltieNormal = "E06D7E97E05C4BFA9D1D5AA13F8E3DA0";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string BaltieBeta = "E06D7E97E05C4BFA9D1D5AA13F8E3DE0";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string BaltieDemo = "E06D7E97E05C4BFA9D1D5AA13F8E3DC0";
        /// <summary>
        /// This alias resolves to the demo id, not BaltieNormal.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string Baltie = BaltieDemo;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string StudioNormal = "BF28D7EA8E3C4D2DAD953DD78E4D03B0";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string StudioBeta = "BF28D7EA8E3C4D2DAD953DD78E4D03F0";
        /// <summary>
        /// Unlike Baltie, this alias resolves to the normal edition rather than the demo.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string Studio = StudioNormal;
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string StudioDemo = "ESSSSSSSSSSSSSSSSSSSSSSSSSSSSSSS";
        /// <summary>
        /// The RTL ids differ only in their last character.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string RTLNormal = "E1D015F6196E48B2C38DB1824F36C210";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string RTLBaltie = "E1D015F6196E48B2C38DB1824F36C21A";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string RTLStudio = "E1D015F6196E48B2C38DB1824F36C21B";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string RTLBaltieBeta = "E1D015F6196E48B2C38DB1824F36C21E";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string RTLBaltieDemo = "E1D015F6196E48B2C38DB1824F36C21C";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string RTLStudioBeta = "E1D015F6196E48B2C38DB1824F36C21F";
        /// <summary>
        /// A literal with the same text as RTLBaltieDemo, not an alias of RTLNormal. Adding it to
        /// the dictionary as well would throw on the duplicate key.
        /// </summary>
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string RTL = "E1D015F6196E48B2C38DB1824F36C21C";
        [EditorBrowsableAttribute(EditorBrowsableState.Never)]
        public const string SimpleUML = "F32D4B78DDDE419793607870920D8AB7";

        private MELMERENProductId()
        { }
    }
}
