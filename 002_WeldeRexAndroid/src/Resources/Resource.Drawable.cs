/*
 * Integer ids for the drawable images, one constant per name, nested in a partial Resource class.
 * The Resource subclass in WeldeRex.Shared.Android inherits the nested Drawable, so the same
 * constants can be reached from that namespace.
 */
namespace WeldeRex.Teacher.Droid
{
    // The drawable ids of Resources/drawable (aapt numbers them in name order).
    public partial class Resource
    {
        public partial class Drawable
        {
            /// <summary>
            /// The ids rise by one per constant, from 2131230720 here to 2131230814 for zc1, which
            /// makes 95 in all. Because they are const, their values are copied into the code that
            /// uses them, so that code must be rebuilt whenever the ids change.
            /// </summary>
            public const int addStudent = 2131230720;
            /// <summary>
            /// The constants follow the name order, so adding a drawable that sorts early renumbers
            /// every constant after it.
            /// </summary>
            public const int addTeacher = 2131230721;
            public const int back0 = 2131230722;
            public const int back1 = 2131230723;
            public const int baocun = 2131230724;
            public const int bianji = 2131230725;
            public const int biaoshi = 2131230726;
            /// <summary>
            /// A name comes before its longer forms, which gives blueBtn, then blueBtn1, then
            /// blueLeft.
            /// </summary>
            public const int blueBtn = 2131230727;
            public const int blueBtn1 = 2131230728;
            public const int blueLeft = 2131230729;
            public const int book = 2131230730;
            public const int btnListExpand = 2131230731;
            public const int btnListShow = 2131230732;
            public const int card1 = 2131230733;
            public const int class2 = 2131230734;
            public const int close_circle = 2131230735;
            public const int d1 = 2131230736;
            /// <summary>
            /// The same prefix rule orders ding before ding_head and ding_tianjia.
            /// </summary>
            public const int ding = 2131230737;
            public const int ding_head = 2131230738;
            public const int ding_tianjia = 2131230739;
            public const int dl1 = 2131230740;
            public const int editSchoolNameBack = 2131230741;
            public const int educationalNews = 2131230742;
            public const int grayRightArrow = 2131230743;
            public const int greenRigthArrow = 2131230744;
            public const int huimeng = 2131230745;
            public const int ic_card = 2131230746;
            public const int icon = 2131230747;
            public const int iconTopWin = 2131230748;
            public const int imgBgTop = 2131230749;
            public const int jiaowuguanli = 2131230750;
            public const int mm1 = 2131230751;
            /// <summary>
            /// mokuaikuang precedes mokuaikuang_gray for the same reason.
            /// </summary>
            public const int mokuaikuang = 2131230752;
            public const int mokuaikuang_gray = 2131230753;
            public const int no = 2131230754;
            public const int only1 = 2131230755;
            public const int qiehuan = 2131230756;
            public const int redBtn = 2131230757;
            public const int scan_line_b = 2131230758;
            public const int search = 2131230759;
            public const int settingBack = 2131230760;
            public const int shang = 2131230761;
            public const int shurubanji = 2131230762;
            public const int shurubanji3 = 2131230763;
            public const int studentBack = 2131230764;
            public const int t_fanhui = 2131230765;
            public const int t_fanhuihei = 2131230766;
            public const int t_guanbi = 2131230767;
            /// <summary>
            /// Transparent sits between t_guanbi and tt, so the order ignores case: "t_" sorts
            /// before "tr", and "tr" before "tt".
            /// </summary>
            public const int Transparent = 2131230768;
            public const int tt = 2131230769;
            /// <summary>
            /// u10 to u16 fall between u1 and u2 because the names sort as text, not by their
            /// numbers.
            /// </summary>
            public const int u1 = 2131230770;
            public const int u10 = 2131230771;
            public const int u11 = 2131230772;
            public const int u12 = 2131230773;
            public const int u13 = 2131230774;
            public const int u14 = 2131230775;
            public const int u15 = 2131230776;
            public const int u16 = 2131230777;
            public const int u2 = 2131230778;
            public const int u3 = 2131230779;
            public const int u4 = 2131230780;
            public const int u5 = 2131230781;
            public const int u6 = 2131230782;
            public const int u7 = 2131230783;
            public const int u8 = 2131230784;
            public const int u9 = 2131230785;
            /// <summary>
            /// The ux run follows the same text order: ux1, then ux10 to ux16, then ux2 to ux9.
            /// </summary>
            public const int ux1 = 2131230786;
            public const int ux10 = 2131230787;
            public const int ux11 = 2131230788;
            public const int ux12 = 2131230789;
            public const int ux13 = 2131230790;
            public const int ux14 = 2131230791;
            public const int ux15 = 2131230792;
            public const int ux16 = 2131230793;
            public const int ux2 = 2131230794;
            public const int ux3 = 2131230795;
            public const int ux4 = 2131230796;
            public const int ux5 = 2131230797;
            public const int ux6 = 2131230798;
            public const int ux7 = 2131230799;
            public const int ux8 = 2131230800;
            public const int ux9 = 2131230801;
            public const int whiteLeft = 2131230802;
            public const int winClose = 2131230803;
            public const int winTitle = 2131230804;
            public const int xia = 2131230805;
            public const int xianxian = 2131230806;
            public const int xx0 = 2131230807;
            public const int xx1 = 2131230808;
            public const int xx2 = 2131230809;
            public const int xx3 = 2131230810;
            public const int yellowBtn = 2131230811;
            public const int yes = 2131230812;
            public const int yhm1 = 2131230813;
            /// <summary>
            /// zc1 is last in name order and holds the highest id.
            /// </summary>
            public const int zc1 = 2131230814;
        }
    }
}

namespace WeldeRex.Shared.Android
{
    // The shared Android library's view of the app's resources.
    public class Resource : global::WeldeRex.Teacher.Droid.Resource { }
}
