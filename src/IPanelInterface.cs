namespace PopulateMSI {
    /// <summary>
    /// Wizard pages implement this; InitPanel runs once at startup, NewPanel before a reset,
    /// LoadPanel to read the active configuration, ShowPanel on display, and ValidatePanel must
    /// return true before the wizard moves to the next page.
    /// </summary>
    public interface IPanelInterface {
        /// <summary>
        /// Initialize the panel once and only once
        /// Called once when the application is initialized.
        /// </summary>
        void InitPanel();
        
        /// <summary>
        /// Called after the user reset was requested but before the wizard pages are
        /// actually reset.
        /// </summary>
        void NewPanel();

        /// <summary>
        /// Loads panel data from the active configuration
        /// </summary>
        void LoadPanel();

        /// <summary>
        /// Called when the panel is to be shown.
        /// </summary>
        void ShowPanel();

        /// <summary>
        /// Header text for this panel.
        /// </summary>
        string GetHeaderText();

        /// <summary>
        /// Description text for this panel.
        /// </summary>
        string GetDescriptionText();

        /// <summary>
        /// Error text for this panel.
        /// </summary>
        string GetErrorText();
        
        /// <summary>
        /// Validate panel values before moving on to next panel.
        /// </summary>
        /// <returns>Return true if all panel values are valid. Otherwise, return false.</returns>
        bool ValidatePanel();
    }
}
