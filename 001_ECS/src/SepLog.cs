/*
 * Sends every log message to the same popup window through ins.DoubleSelectionWindow with a custom
 * pop type. Resource and Normal share one case. Warning and Error reach the same call, so the
 * category does not change what the user sees. Any other category is dropped.
 */
using static MainInterfaceUI.UI_PopWindowsControl;

public static class SepLog
{
    public static void Log(LogCategory logCategory, string logInfo)
    {
        switch (logCategory)
        {
            case LogCategory.Resource:
            case LogCategory.Normal:
                LogNormal(logInfo);
                break;

            case LogCategory.Warning:
                LogWarning(logInfo);
                break;

            case LogCategory.Error:
                LogError(logInfo);
                break;

            default:
                break;
        }
    }

    private static void LogNormal(string logInfo)
    {
        ins.DoubleSelectionWindow(logInfo, null, MainInterfaceUI.PopType.custom);
    }

    private static void LogWarning(string logInfo)
    {
        ins.DoubleSelectionWindow(logInfo, null, MainInterfaceUI.PopType.custom);
    }

    private static void LogError(string logInfo)
    {
        ins.DoubleSelectionWindow(logInfo, null, MainInterfaceUI.PopType.custom);
    }
}
