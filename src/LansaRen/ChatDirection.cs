/*
 * The direction, IN or OUT, passed with a message when it is turned into a chat item.
 */
namespace agsXMPP.LansaRen
{
    public enum ChatDirection
    {
        IN,
        OUT
    }
}
