namespace CaltaDor
{
    /// <summary>
    /// The states of the main window, which decide what the mouse does and which tools are enabled
    /// </summary>
    public enum eWindowState
    {
        WS_STARTUP,
        WS_PICTURE_LOADED,
        WS_CURSOR_CLICKED,
        WS_LASSO_ENABLE,
        WS_LASSO_PROGRESS,
        WS_LASSO_COMPLETE,
        WS_BLUR_ENABLED,
        WS_BLUR_IN_PROGRESS
    }
}
