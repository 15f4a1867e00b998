namespace AddIn
{
    /// <summary>
    /// An event of the engine on its way to the platform; debugMode asks for a message box instead.
    /// </summary>
    public delegate void ExternalEventHandler(bool debugMode, string source, string message, string data);
}
