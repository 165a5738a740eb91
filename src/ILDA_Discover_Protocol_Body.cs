namespace RalreNor
{
    /// <summary>
    /// A protocol packet: the whole packet or only its body, to or from wire bytes.
    /// </summary>
    internal interface ILDA_Discover_Protocol_Body
    {
        void SetSerializedPacket(byte[] packet);
        byte[] GetSerializedPacket();
        void SetSerializedBody(byte[] body);
        byte[] GetSerializedBody();
    }
}
