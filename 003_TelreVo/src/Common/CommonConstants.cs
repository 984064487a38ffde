/*
 * Gives the value minus one a constant name.
 */
namespace TelreVo.Common
{
    public static class CommonConstants
    {
        public const int NegativeOne = -1;
    }
}
