namespace agsXMPP.Net
{
    public enum SocketConnectionType
    {
        /// <summary>
        /// A TCP connection straight to the server.
        /// </summary>
        Direct
    }
}
