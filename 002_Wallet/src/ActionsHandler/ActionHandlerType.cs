namespace Wallet.ActionsHandler
{
    /// <summary>
    ///  Specify how to handle the given actions.
    /// </summary>
    public enum ActionHandlerType
    {
        /// <summary>
        /// Ask system to choose the action
        /// </summary>
        Normal,

        /// <summary>
        /// Asks system to open a new window or program
        /// </summary>
        External,

        /// <summary>
        /// Go to the main (Home) page with a web content
        /// </summary>
        HomeWebContent,

        /// <summary>
        /// Show news detail
        /// </summary>
        News,

        /// <summary>
        /// Show Message Info Page
        /// </summary>
        MessageInfo,

        /// <summary>
        /// No action
        /// </summary>
        None
    }
}
