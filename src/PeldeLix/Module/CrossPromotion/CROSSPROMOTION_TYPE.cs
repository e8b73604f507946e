/*
 * Three kinds of cross-promotion display, numbered 0 to 2 in order.
 */
namespace PeldeLix.Module.CrossPromotion
{
    public enum CROSSPROMOTION_TYPE
    {
        BANNER,
        POPUP,
        HUB_FEATURE
    }
}
