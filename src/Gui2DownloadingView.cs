/*
 * Puts the bundle name on a label, shows the view and starts an ownerless ticker coroutine. The
 * coroutine checks the status once per update until its AssetBundle is set. Then the view hides
 * itself and calls DownloadSuccess if it is set.
 */
using System;
using System.Collections;

/// <summary>
/// Shown while a content bundle downloads; calls DownloadSuccess once it is there.
/// </summary>
public class Gui2DownloadingView : Gui2View
{
    public Action DownloadSuccess;
    private readonly Gui2Label bundle;

    public Gui2DownloadingView()
    {
        bundle = AddLabel("Bundle");
    }

    public void ShowAnimated(AssetBundleDownloadStatus status)
    {
        bundle.text = status.BundleName;
        Show();
        GlobalTicker.Run(WaitForDownload(status));
    }

    private IEnumerator WaitForDownload(AssetBundleDownloadStatus status)
    {
        while (status.AssetBundle == null)
        {
            yield return TickerWait.ForUpdate();
        }
        Hide();
        if (DownloadSuccess != null)
        {
            DownloadSuccess();
        }
    }
}
