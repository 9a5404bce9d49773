/*
 * Networks an account may be linked to; None comes first as 0.
 */
namespace Network.enums
{
    public enum SoMeNetworks
    {
        None,
        Prirarix,
        Facebook,
        GooglePlay
    }
}
