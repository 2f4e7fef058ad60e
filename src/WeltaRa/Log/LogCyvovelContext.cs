namespace WeltaRa.Log
{
    /// <summary>
    /// The part of the player a log line comes from; written in front of the message.
    /// </summary>
    public enum LogCyvovelContext
    {
        NA,
        General,
        P,
        Play,
        Player,
        PlayerExtended,
        ActionPlayer,
        Engine,
        Connector,
        Proxy,
        BACKEND,
        ExternalCommunication,
        ToClient,
        TestRecorder,
        RecorderCoreDebug,
        GuiWebRecorder,
        GuiWebSocket,
        WEB_CHROME
    }
}
