namespace agsXMPP.LansaRen
{
    /// <summary>
    /// The kind of a chat row, named by the prefix of the message text.
    /// </summary>
    public enum MedMessageType
    {
        MESSAGE,
        SYSMESSAGE,
        VOICE,
        RP,
        TOCH,
        Zoom,
        EMEBEDED,
        RemoteDesktop,
        CMD,
        PHOTO,
        SOUND,
        FILE,
        VIDEO,
        URL,
        CSLT,
        RALATION,
        GROUP,
        MedLive,
        REPORT,
        RegionalTeach,
        RegionalTeaching,
        SocketMedLive,
        CaseDiscussion,
        LansaRenMessage
    }
}
