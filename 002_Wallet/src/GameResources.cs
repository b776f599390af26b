/*
 * Names the image files the spin game loads, as static read-only strings that CCSprite
 * constructors take as texture paths. The wheel layer draws the frame holder, shadow and help icon
 * from this list. It picks one of the four button templates from the configured spin button style.
 */
namespace Wallet
{
    public class GameResources
    {
        public static readonly string _sPath_Template_8_Pie = "template_8_pie.png";
        public static readonly string _sPath_Template_4_Pie = "template_4_pie.png";
        public static readonly string _sPath_Icon_Template = "icon_template.png";
        /// <summary>
        /// The four button templates match the styles solid, outline, solid with curve and outline
        /// with curve, in that order.
        /// </summary>
        public static readonly string _sPath_Btn_Template_1 = "btn_template_1.png";
        public static readonly string _sPath_Btn_Template_2 = "btn_template_2.png";
        public static readonly string _sPath_Btn_Template_3 = "btn_template_3.png";
        public static readonly string _sPath_Btn_Template_4 = "btn_template_4.png";

        public static readonly string _sPath_FrameCircle = "frame_circle.png";
        public static readonly string _sPath_Narrow = "narrow.png";
        public static readonly string _sPath_FrameHolder = "frame_holder.png";
        public static readonly string _sPath_IconHelp = "icon_help.png";
        public static readonly string _sPath_Shadow = "shadow.png";
        public GameResources()
        {

        }
    }
}
