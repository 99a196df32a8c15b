/*
 * Glyph classes for markup tags, one per opening, closing or empty tag. Each class only forwards
 * its IconCommand to an abstract base and overrides ImageIndex with a fixed number. Opening and
 * closing counterparts return the same number, so they share an icon and only their base class
 * tells them apart. Blockquote uses the WithoutText variants of the bases, and Br and Hr derive
 * from the empty-tag base. Unlike the other glyph files, none of these classes overrides selection
 * validation or has a parameterless constructor, so all behaviour beyond the image comes from the
 * bases.
 */
using System.Windows.Forms;
using MELMEREN.Baltie4.Editor.Glyphs.Data;
using MELMEREN.Baltie4.IconCode;

namespace MELMEREN.Baltie4.Editor.Glyphs.Xml {
    /// <summary>
    /// Returns 911, which is not shared with the Td glyphs at 912, so this closing tag draws a
    /// different icon from both of them.
    /// </summary>
    public class TrClosingTagGlyph : AbstractClosingXmlTagGlyph {
        /// <summary>
        /// The constructor is protected and takes any IconCommand, passing it to the base without
        /// inspecting it, so nothing here ties the glyph to one command type; every class in this
        /// file follows the same shape.
        /// </summary>
        protected TrClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 911;
            }
        }
    }
    
    /// <summary>
    /// Td opening and closing both return 912; if this value changes, TdClosingTagGlyph must change
    /// with it or the pair will show different icons.
    /// </summary>
    public class TdOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected TdOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 912;
            }
        }
    }
    
    /// <summary>
    /// Derives from the closing base; its image index equals the opening one, so only the type
    /// separates the two.
    /// </summary>
    public class TdClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected TdClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 912;
            }
        }
    }
    
    /// <summary>
    /// The bold pair shares 906 with BoldClosingTagGlyph; keep both getters equal when changing
    /// either.
    /// </summary>
    public class BoldOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected BoldOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 906;
            }
        }
    }
    
    /// <summary>
    /// Closing counterpart of the bold glyph, with the same image and a different base.
    /// </summary>
    public class BoldClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected BoldClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 906;
            }
        }
    }
    
    /// <summary>
    /// The italic pair uses 907, one above bold's 906 and one below underline's 908.
    /// </summary>
    public class ItalicOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected ItalicOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 907;
            }
        }
    }
    
    /// <summary>
    /// Must stay at 907 to match the italic opening glyph.
    /// </summary>
    public class ItalicClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected ItalicClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 907;
            }
        }
    }
    
    /// <summary>
    /// The underline pair draws 908; the opening and closing getters must match for the pair to
    /// share an icon.
    /// </summary>
    public class UnderlineOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected UnderlineOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 908;
            }
        }
    }
    
    /// <summary>
    /// Closing side of the 908 pair, built on the closing base.
    /// </summary>
    public class UnderlineClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected UnderlineClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 908;
            }
        }
    }
    
    /// <summary>
    /// The font pair uses 913, which sits outside the run of values used by bold, italic and
    /// underline.
    /// </summary>
    public class FontOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected FontOpeningTagGlyph(IconCommand command) : base(command){}

        public override int ImageIndex{
            get{
                return 913;
            }
        }
    }
    
    /// <summary>
    /// Shares 913 with FontOpeningTagGlyph, so the two draw the same icon.
    /// </summary>
    public class FontClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected FontClosingTagGlyph(IconCommand command) : base(command){}

        public override int ImageIndex{
            get{
                return 913;
            }
        }
    }
    
    /// <summary>
    /// The title pair uses 896, the lowest image index among these classes.
    /// </summary>
    public class TitleOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected TitleOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 896;
            }
        }
    }
    
    /// <summary>
    /// Closing title glyph, also at 896 to match its opening counterpart.
    /// </summary>
    public class TitleClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected TitleClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 896;
            }
        }
    }
    
    /// <summary>
    /// The A pair returns 935 from both classes; changing one without the other splits the pair's
    /// icon.
    /// </summary>
    public class AOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected AOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 935;
            }
        }
    }
    
    /// <summary>
    /// Closing A glyph with the same 935 as its opening counterpart.
    /// </summary>
    public class AClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected AClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 935;
            }
        }
    }
    
    /// <summary>
    /// Img is an opening and closing pair, both at 914, rather than a single empty-tag glyph like
    /// Br and Hr.
    /// </summary>
    public class ImgOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected ImgOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 914;
            }
        }
    }
    
    /// <summary>
    /// Closing Img glyph, kept at 914 alongside the opening one.
    /// </summary>
    public class ImgClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected ImgClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 914;
            }
        }
    }
    
    /// <summary>
    /// The Center pair uses 929, between Big's 928 and DL's 930.
    /// </summary>
    public class CenterOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected CenterOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 929;
            }
        }
    }
    
    /// <summary>
    /// Closing Center glyph, also 929.
    /// </summary>
    public class CenterClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected CenterClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 929;
            }
        }
    }
    
    /// <summary>
    /// Blockquote derives from AbstractOpeningXmlTagWithoutTextGlyph instead of the plain opening
    /// base, so its behaviour comes from that variant; its image is 916.
    /// </summary>
    public class BlockquoteOpeningTagGlyph : AbstractOpeningXmlTagWithoutTextGlyph {
        protected BlockquoteOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 916;
            }
        }
    }
    
    /// <summary>
    /// The matching closing glyph also uses the WithoutText variant, so both halves of the pair
    /// come from the same family of bases.
    /// </summary>
    public class BlockquoteClosingTagGlyph : AbstractClosingXmlTagWithoutTextGlyph {
        protected BlockquoteClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 916;
            }
        }
    }
    
    /// <summary>
    /// OL returns 898, one above the UL pair's 897; swapping the values would swap the two list
    /// icons.
    /// </summary>
    public class OLOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected OLOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 898;
            }
        }
    }
    
    /// <summary>
    /// Closing OL glyph, kept at 898 with its opening counterpart.
    /// </summary>
    public class OLClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected OLClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 898;
            }
        }
    }
    
    /// <summary>
    /// The UL pair draws 897 for both opening and closing tags.
    /// </summary>
    public class ULOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected ULOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 897;
            }
        }
    }
    
    /// <summary>
    /// Closing UL glyph at 897.
    /// </summary>
    public class ULClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected ULClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 897;
            }
        }
    }
    
    /// <summary>
    /// The LI pair uses 915, between Img's 914 and Blockquote's 916.
    /// </summary>
    public class LIOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected LIOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex{
            get{
                return 915;
            }
        }
    }
    
    /// <summary>
    /// Closing LI glyph, also 915.
    /// </summary>
    public class LIClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected LIClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 915;
            }
        }
    }
    
    /// <summary>
    /// DD returns 932; the DL, DT and DD pairs take 930, 931 and 932 in that order.
    /// </summary>
    public class DDOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected DDOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 932;
            }
        }
    }
    
    /// <summary>
    /// Closing DD glyph, matching 932.
    /// </summary>
    public class DDClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected DDClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 932;
            }
        }
    }
    
    /// <summary>
    /// The DT pair uses 931 for both tags.
    /// </summary>
    public class DTOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected DTOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 931;
            }
        }
    }
    
    /// <summary>
    /// Closing DT glyph, also 931.
    /// </summary>
    public class DTClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected DTClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 931;
            }
        }
    }
    
    /// <summary>
    /// The DL pair uses 930, the lowest of the three DL, DT and DD values.
    /// </summary>
    public class DLOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected DLOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 930;
            }
        }
    }
    
    /// <summary>
    /// Closing DL glyph, matching 930.
    /// </summary>
    public class DLClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected DLClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 930;
            }
        }
    }
    
    /// <summary>
    /// The Pre pair uses 917, just after Blockquote's 916.
    /// </summary>
    public class PreOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected PreOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 917;
            }
        }
    }
    
    /// <summary>
    /// Closing Pre glyph, also 917.
    /// </summary>
    public class PreClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected PreClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 917;
            }
        }
    }
    
    /// <summary>
    /// The Strong pair uses 918, separate from bold's 906, so the two tags draw different icons.
    /// </summary>
    public class StrongOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected StrongOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 918;
            }
        }
    }
    
    /// <summary>
    /// Closing Strong glyph, kept at 918 with its opening counterpart.
    /// </summary>
    public class StrongClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected StrongClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 918;
            }
        }
    }
    
    /// <summary>
    /// Sub returns 972, the highest index in this set, while Sup returns 971.
    /// </summary>
    public class SubOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected SubOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 972;
            }
        }
    }
    
    /// <summary>
    /// Closing Sub glyph, also 972.
    /// </summary>
    public class SubClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected SubClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 972;
            }
        }
    }
    
    /// <summary>
    /// The Sup pair uses 971, one below Sub's 972.
    /// </summary>
    public class SupOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected SupOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 971;
            }
        }
    }
    
    /// <summary>
    /// Closing Sup glyph, matching 971.
    /// </summary>
    public class SupClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected SupClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 971;
            }
        }
    }
    
    /// <summary>
    /// The Code pair uses 919, between Strong's 918 and Em's 920.
    /// </summary>
    public class CodeOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected CodeOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 919;
            }
        }
    }
    
    /// <summary>
    /// Closing Code glyph, also 919.
    /// </summary>
    public class CodeClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected CodeClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 919;
            }
        }
    }
    
    /// <summary>
    /// The Em pair uses 920, separate from italic's 907, so the two draw different icons.
    /// </summary>
    public class EmOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected EmOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 920;
            }
        }
    }
    
    /// <summary>
    /// Closing Em glyph, matching 920.
    /// </summary>
    public class EmClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected EmClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 920;
            }
        }
    }
    
    /// <summary>
    /// The Big pair uses 928, one above Small's 927.
    /// </summary>
    public class BigOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected BigOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 928;
            }
        }
    }
    
    /// <summary>
    /// Closing Big glyph, also 928.
    /// </summary>
    public class BigClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected BigClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 928;
            }
        }
    }
    
    /// <summary>
    /// SmallClosingTagGlyph is declared before its opening counterpart; the order has no effect,
    /// and both return 927.
    /// </summary>
    public class SmallClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected SmallClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 927;
            }
        }
    }
    
    /// <summary>
    /// Opening Small glyph, sharing 927 with the closing one above.
    /// </summary>
    public class SmallOpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected SmallOpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 927;
            }
        }
    }
    
    /// <summary>
    /// The heading pairs H1 to H6 take the consecutive values 921 to 926, so each heading level
    /// draws its own icon and both tags of a level share it.
    /// </summary>
    public class H1OpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected H1OpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get{
                return 921;
            }
        }
    }
    
    /// <summary>
    /// Closing H1 glyph, 921.
    /// </summary>
    public class H1ClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected H1ClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 921;
            }
        }
    }
    
    /// <summary>
    /// The H2 pair uses 922.
    /// </summary>
    public class H2OpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected H2OpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 922;
            }
        }
    }
    
    /// <summary>
    /// Closing H2 glyph, matching 922.
    /// </summary>
    public class H2ClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected H2ClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 922;
            }
        }
    }
    
    /// <summary>
    /// The H3 pair uses 923.
    /// </summary>
    public class H3OpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected H3OpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get{
                return 923;
            }
        }
    }
    
    /// <summary>
    /// Closing H3 glyph, matching 923.
    /// </summary>
    public class H3ClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected H3ClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 923;
            }
        }
    }
    
    /// <summary>
    /// The H4 pair uses 924.
    /// </summary>
    public class H4OpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected H4OpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 924;
            }
        }
    }
    
    /// <summary>
    /// Closing H4 glyph, matching 924.
    /// </summary>
    public class H4ClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected H4ClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 924;
            }
        }
    }
    
    /// <summary>
    /// The H5 pair uses 925.
    /// </summary>
    public class H5OpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected H5OpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get{
                return 925;
            }
        }
    }
    
    /// <summary>
    /// Closing H5 glyph, matching 925.
    /// </summary>
    public class H5ClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected H5ClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 925;
            }
        }
    }
    
    /// <summary>
    /// The H6 pair uses 926, the last of the heading run.
    /// </summary>
    public class H6OpeningTagGlyph : AbstractOpeningXmlTagGlyph {
        protected H6OpeningTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get{
                return 926;
            }
        }
    }
    
    /// <summary>
    /// Closing H6 glyph, matching 926.
    /// </summary>
    public class H6ClosingTagGlyph : AbstractClosingXmlTagGlyph {
        protected H6ClosingTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 926;
            }
        }
    }
    
    /// <summary>
    /// Br is a single glyph built on AbstractEmptyXmlTagGlyph rather than an opening and closing
    /// pair; its image is 901.
    /// </summary>
    public class BrTagGlyph : AbstractEmptyXmlTagGlyph {
        protected BrTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 901;
            }
        }
    }
    
    /// <summary>
    /// Hr also uses the empty-tag base, and its 909 image index is not shared with any other class
    /// here.
    /// </summary>
    public class HrTagGlyph : AbstractEmptyXmlTagGlyph {
        protected HrTagGlyph(IconCommand command) : base(command){}
        public override int ImageIndex
        {
            get
            {
                return 909;
            }
        }
    }
}
