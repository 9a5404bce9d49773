/*
 * Registration and login requests and results, numbered implicitly from 0 in declaration order, so
 * reordering changes every value.
 */
namespace Network.enums
{
    public enum Login
    {
        RegisterNickInUse,
        RegisterNickAvailable,
        RegisterBadNick,
        RegisterFail,
        RegisterSuccess,
        LoginSuccess,
        LoginFail,
        TryLogin,
        RequestPuzzle,
        TryRegister,
        Error,
        AuthReply,
        TryChangeNick
    }
}
