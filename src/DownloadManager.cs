/*
 * Finds resource files missing from local storage, asks the user to download them and shows
 * progress. It also fetches fonts and per-story voice files on demand and removes stale files.
 * Check can reload resource data first, then runs the IsCheck coroutine, which builds
 * downloadFileNameList and downloadTotal; ShowDownloadAlert1 reads downloadTotal and StartDownload
 * consumes the list, so IsCheck must finish before either runs. Resource paths map to storage ids
 * through ResourceManager.Inst.resfiles, sizes come from ressizes, and each file sits under
 * AL.PersistentStore.ObjDir named by its id. One instance is kept in a static field set in Awake.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DownloadManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later instance destroys its own GameObject.
    /// </summary>
    private static DownloadManager _inst = null;

    /// <summary>
    /// Progress callback signature: index is how many files have been checked so far, max is how
    /// many will be checked.
    /// </summary>
    public delegate void CheckDownloadFileDelegateMethod(int index, int max);

    private bool _isDownloading;

    [SerializeField] private UIView downloadView = null;
    [SerializeField] private Gauge gauge = null;
    [SerializeField] private UILabel titleLabel = null;
    [SerializeField] private UILabel percentLabel = null;
    [SerializeField] private LoadingMessageView loadingMessageView = null;

    public static DownloadManager Inst
    {
        get { return _inst; }
    }
    public bool isDownloading
    {
        get { return _isDownloading; }
    }
    /// <summary>
    /// Starts as a no-op so IsCheck can report progress with no listener; IsCheck still null-checks
    /// it because callers can assign null.
    /// </summary>
    public CheckDownloadFileDelegateMethod checkDownloadFileDelegate = (index, max) => { };

    /// <summary>
    /// Time budget between coroutine yields, compared against differences of AL.Util.Millis;
    /// IsCheck and RemoveFiles yield a frame once more than this has passed, which spreads file
    /// checks over several frames.
    /// </summary>
    private long fileSearchTerm = 100;
    /// <summary>
    /// Byte total of the files still to download, summed from ressizes by IsCheck and read by
    /// ShowDownloadAlert1 and StartDownload.
    /// </summary>
    private long downloadTotal = 0;
    /// <summary>
    /// Holds storage ids (resfiles values), not resource paths; IsCheck leaves in it only the ids
    /// whose files are absent from ObjDir.
    /// </summary>
    private List<string> downloadFileNameList = new List<string>();
    /// <summary>
    /// Resource paths read from config/downloadpriority, which IsCheck moves to the front of the
    /// check order.
    /// </summary>
    private List<string> downloadPriorityList = new List<string>();

    /// <summary>
    /// Paths under these prefixes are left out of the bulk download: dt/ always, fonts because
    /// CheckFont fetches them, and every voice outside the servant voice path because story voices
    /// come through CheckStoryVoiceResourceAndDownload.
    /// </summary>
    private readonly string prefixDT = "dt/";
    private readonly string prefixFont = AL.ResourceManager.rawFontPath;
    private readonly string prefixVoice = AL.ResourceManager.rawVoicePath;

    #region UIView Animation
    private Vector3 XTapBarScreenScale = new Vector3(0.83f, 0.82f, 1);
    #endregion

    #region Confirm
    public delegate void CompleteCheckVoiceDelegateMethod(Dictionary<string, List<string>> downloadPaths);
    #endregion
    #region Awake
    private void Awake()
    {
        // A second instance destroys itself and returns before scheduling the title animation, so
        // only the kept instance runs it.
        if (Inst)
        {
            Destroy(gameObject);
            return;
        }

        if (Inst == null)
        {
            // Expects config/downloadpriority to be a JSON array of strings; the foreach casts
            // each element to string.
            IList pieceNames = AL.Util.JsonDecode((Resources.Load("config/downloadpriority") as TextAsset).text) as IList;

            foreach (string pieceName in pieceNames)
            {
                downloadPriorityList.Add(pieceName);
            }

            _inst = this;
            // Starts the hide animation so the download view ends up inactive until StartDownload
            // shows it.
            Hide();
        }

        // Begins the repeating title swap; nothing in this class cancels it.
        Invoke("ChangeTitle", 5);
    }
    #endregion

    #region Remove
    public void CheckRemove()
    {
        // Only a confirm callback is given, so cancelling does nothing.
        SSAlertView.ShowConfirmCancelAlertView(UIText.DOWNLOAD_REMOVE_TITLE, (alertView) =>
        {
            loadingMessageView.Show(UIText.DOWNLOAD_REMOVE_LOADING_MESSAGE);

            // File scanning and deletion go through Global.Inst.PushThreadTask, and the loading
            // message stays up until EndOfCheckRemoveFiles hides it.
            Global.Inst.PushThreadTask(CheckRemoveFiles);
        });
    }

    /// <summary>
    /// Deletes every file in ObjDir whose name is not a storage id listed in resfiles. Example: if
    /// ObjDir holds a, b and c and resfiles maps paths to a and c, only b is deleted.
    /// </summary>
    private void CheckRemoveFiles()
    {
        HashSet<string> set = new HashSet<string>();

        string[] files = Directory.GetFiles(AL.PersistentStore.ObjDir);

        for (int i = 0; i < files.Length; i++)
        {
            set.Add(Path.GetFileName(files[i]));
        }

        foreach (DictionaryEntry pair in ResourceManager.Inst.resfiles)
        {
            set.Remove((string)pair.Value);
        }

        foreach (string item in set)
        {
            File.Delete(Path.Combine(AL.PersistentStore.ObjDir, item));
        }

        // Hiding the loading message is queued through PushTask rather than called directly from
        // this thread task.
        Global.Inst.PushTask(() => { EndOfCheckRemoveFiles(); });
    }

    /// <summary>
    /// Unlike CheckRemoveFiles this keeps nothing: every file in ObjDir is deleted, then the same
    /// loading message is hidden.
    /// </summary>
    private void DeleteRes()
    {
        HashSet<string> set = new HashSet<string>();

        string[] files = Directory.GetFiles(AL.PersistentStore.ObjDir);

        for (int i = 0; i < files.Length; i++)
        {
            set.Add(Path.GetFileName(files[i]));
        }

        foreach (string item in set)
        {
            File.Delete(Path.Combine(AL.PersistentStore.ObjDir, item));
        }

        Global.Inst.PushTask(() => { EndOfCheckRemoveFiles(); });
    }

    private void EndOfCheckRemoveFiles()
    {
        loadingMessageView.Hide();
    }

    #region Coroutine
    /// <summary>
    /// Deletes each path in order, yielding a frame whenever the time budget runs out. It calls
    /// removeFileDelegate with (deleted so far, total) after each file and removeEndDelegate once
    /// all are done; either callback may be null.
    /// </summary>
    private System.Collections.IEnumerator RemoveFiles(List<string> paths, Action<int, int> removeFileDelegate, Action removeEndDelegate)
    {
        long lastTime = AL.Util.Millis;

        for (int i = 0; i < paths.Count; i++)
        {
            if ((AL.Util.Millis - lastTime) > this.fileSearchTerm)
            {
                lastTime = AL.Util.Millis;

                yield return 0;
            }

            File.Delete(paths[i]);

            if (removeFileDelegate != null)
            {
                removeFileDelegate(i + 1, paths.Count);
            }
        }

        if (removeEndDelegate != null)
        {
            removeEndDelegate();
        }
    }
    #endregion
    #endregion

    #region StoryVoice
    public void CheckStoryVoiceResourceAndDownload(int storyTextID, Action<string> endOfStoryVoiceDown)
    {
        // A null callback becomes a no-op so every later branch can call it; an empty string tells
        // the caller there is no voice to play.
        if (endOfStoryVoiceDown == null)
        {
            endOfStoryVoiceDown = (path) => { };
        }

        string storyVoicePath = DatatableManager.GetStoryVoicePath(storyTextID);

        string storyVoiceResId = ResourceManager.Inst.GetID(AL.ResourceManager.rawVoicePath + storyVoicePath);

        // With no id or no known size there is nothing to offer, so the caller gets the empty
        // result at once and no alert is shown.
        if (string.IsNullOrEmpty(storyVoiceResId) || !ResourceManager.Inst.ressizes.ContainsKey(storyVoiceResId))
        {
            endOfStoryVoiceDown(string.Empty);
            return;
        }

        // Integer division by 1048576 (bytes per MiB) rounds down: 3,000,000 bytes gives 2, and
        // anything under 1 MiB gives 0, which selects the under-1MB text.
        string title = Inst.GetStoryVoiceDownloadAlertTitle(ResourceManager.Inst.ressizes[storyVoiceResId] / 1048576);

        SSAlertView.ShowConfirmCancelAlertView(title, (alertView) =>
        {
            StoryVoiceDownload(storyVoicePath, storyVoiceResId, endOfStoryVoiceDown);
        }, (alertView) =>
        {
            endOfStoryVoiceDown(string.Empty);
        });
    }

    /// <summary>
    /// Hides the loading message in the download callback, then passes on the voice path if it
    /// succeeded, or an empty string after a failure alert; null data counts as failure.
    /// </summary>
    public void StoryVoiceDownload(string storyVoicePath, string storyVoiceResId, Action<string> endOfStoryVoiceDown)
    {
        loadingMessageView.Show(UIText.DOWNLOAD_STORY_VOICE_DOWNLOADING);

        AL.PersistentStore.Inst.DownloadObject(storyVoiceResId, (data) =>
        {
            loadingMessageView.Hide();

            if (data == null)
            {
                SSAlertView.ShowConfirmAlertView(UIText.DOWNLOAD_STORY_VOICE_DOWNLOAD_FAILED_MESSAGE);

                endOfStoryVoiceDown(string.Empty);
            }
            else
            {
                endOfStoryVoiceDown(storyVoicePath);
            }
        }, true);
    }

    /// <summary>
    /// Builds the text in two steps: a size phrase (the fixed text when value is below 1, otherwise
    /// value formatted into the beyond-1MB text) is inserted into the popup message.
    /// </summary>
    public string GetStoryVoiceDownloadAlertTitle(long value)
    {
        string unit = value < 1 ? DatatableManager.GetUIText(UIText.DOWNLOAD_STORY_VOICE_UNDER_1MB) : LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.DOWNLOAD_STORY_VOICE_BEYOND_1MB), value);

        return LSUIHandler.Inst.StringBuilderAppendFormat(DatatableManager.GetUIText(UIText.DOWNLOAD_STORY_VOICE_DOWNLOAD_POPUP_MESSAGE), unit);
    }

    #endregion
    #region Font
    /// <summary>
    /// Downloads every font resource whose id file is missing from ObjDir, then calls
    /// endOfCheckFont once: at once if none are missing, otherwise after the last download
    /// callback.
    /// </summary>
    public void CheckFont(Action endOfCheckFont)
    {
        List<string> fontFileNameList = new List<string>();

        foreach (string fileName in ResourceManager.Inst.resfiles.Keys)
        {
            string id = (string)ResourceManager.Inst.resfiles[fileName];

            // The id is appended to ObjDir with no separator, the same way IsCheck tests for
            // existing files.
            if (fileName.StartsWith(prefixFont) && !File.Exists(AL.PersistentStore.ObjDir + id))
            {
                fontFileNameList.Add(id);
            }
        }

        if (fontFileNameList.Count == 0)
        {
            endOfCheckFont();
            return;
        }

        int downloadCount = 0;

        for (int i = 0; i < fontFileNameList.Count; i++)
        {
            AL.PersistentStore.Inst.DownloadObject(fontFileNameList[i], (data) =>
            {
                // The shared counter goes up on every callback, including those with null data, so
                // completion waits for every attempt rather than every success; with three missing
                // fonts the callback runs on the third completion.
                if (++downloadCount >= fontFileNameList.Count)
                {
                    endOfCheckFont();
                }
            }, false);
        }
    }
    #endregion
    #region Download
    /// <summary>
    /// When isReloadResourceData is true, resource data is reloaded first; whenever that reload
    /// reports failure, Check is called again with the same arguments.
    /// </summary>
    public void Check(Action downloadStartEvent, bool isReloadResourceData)
    {
        // Runs the missing-file scan; the loading view shown here is hidden in the result
        // callback, so it covers the whole scan.
        Action check = () =>
        {
            if (isReloadResourceData)
            {
                SceneManager.Inst.ShowLoadingView();
            }
            
            StartCoroutine(IsCheck((result) =>
            {
                if (isReloadResourceData)
                {
                    SceneManager.Inst.HideLoadingView();
                }

                if (result)
                {
                    ShowDownloadAlert1(downloadStartEvent);
                }
                else
                {
                    // Nothing to download, so the caller's event runs straight away with no alert.
                    if (downloadStartEvent != null)
                    {
                        downloadStartEvent();
                    }
                }
            }));
        };

        if (isReloadResourceData)
        {
            Global.Inst.InitResourceData(() =>
            {
                check();
            }, () =>
            {
                Check(downloadStartEvent, isReloadResourceData);
            }, true);
        }
        else
        {
            check();
        }
    }

    /// <summary>
    /// Builds the pending download list in this order: drop other-platform files, put priority
    /// paths first and sort the rest, skip excluded prefixes, map paths to ids, drop duplicate ids,
    /// drop ids already on disk, then sum their sizes. Reports true through resultEvent when
    /// anything is left.
    /// </summary>
    private System.Collections.IEnumerator IsCheck(Action<bool> resultEvent)
    {
        string servantVoicePath = prefixVoice + GameSetting.Inst.PlatformServantVoicePath;

        Global.Inst.loadState = Global.LoadState.CheckDownload;

        long lastTime = AL.Util.Millis;

        downloadFileNameList.Clear();

        List<string> originalFileNameList = ResourceManager.Inst.resfiles.Keys.Cast<string>().ToList();

        downloadTotal = 0;

        RemovePlatformDependencyFiles(originalFileNameList);

        // 다운로드 우선순위 제일 먼저 다운받도록 처리
        for (int i = 0; i < downloadPriorityList.Count; i++)
        {
            // Removing the priority paths and reinserting the whole list puts them ahead of the
            // alphabetically sorted rest; a priority path that resfiles does not contain is
            // skipped later by the ContainsKey check.
            originalFileNameList.Remove(downloadPriorityList[i]);
        }

        originalFileNameList.Sort();

        originalFileNameList.InsertRange(0, downloadPriorityList);

        for (int i = 0; i < originalFileNameList.Count; i++)
        {
            string fileName = originalFileNameList[i];

            if (!ResourceManager.Inst.resfiles.ContainsKey(fileName))
            {
                continue;
            }
            if (fileName.StartsWith(prefixDT))
            {
                continue;
            }
            if (fileName.StartsWith(prefixFont))
            {
                continue;
            }
            if (fileName.StartsWith(prefixVoice) && !fileName.StartsWith(servantVoicePath))
            {
                continue;
            }
            downloadFileNameList.Add((string)ResourceManager.Inst.resfiles[fileName]);
        }

        // Different paths can share one storage id, so duplicates are removed before counting and
        // downloading.
        downloadFileNameList = downloadFileNameList.Distinct().ToList();

        // Taken before ids already on disk are removed, so the progress callback counts every
        // checked id and ends at (total, total). With 3 ids of which 1 exists, it reports 1/3,
        // 2/3, 3/3 and leaves 2 in the list.
        int totalFileCount = downloadFileNameList.Count;
        int currentCount = 0;

        for (int i = 0; i < downloadFileNameList.Count; i++)
        {
            if ((AL.Util.Millis - lastTime) > this.fileSearchTerm)
            {
                lastTime = AL.Util.Millis;

                yield return 0;
            }

            if (File.Exists(AL.PersistentStore.ObjDir + downloadFileNameList[i]))
            {
                downloadFileNameList.RemoveAt(i);
                // Steps back so the element shifted into slot i is not skipped.
                i--;
            }

            if (checkDownloadFileDelegate != null)
            {
                checkDownloadFileDelegate(++currentCount, totalFileCount);
            }
        }

        if (downloadFileNameList.Count > 0)
        {
            for (int i = 0; i < downloadFileNameList.Count; i++)
            {
                // ressizes is keyed by storage id, the same keys used in
                // CheckStoryVoiceResourceAndDownload.
                downloadTotal += ResourceManager.Inst.ressizes[downloadFileNameList[i]];
            }

            UnityEngine.Debug.Log(AL.Logger.Write("DownLoadCount", downloadFileNameList.Count, downloadTotal));
        }

        if (resultEvent != null)
        {
            resultEvent(downloadFileNameList.Count > 0);
        }
    }

    /// <summary>
    /// Fades the title out, swaps it between the normal title and the slow-download message, fades
    /// it back in and schedules itself again after 3 seconds, so the two texts alternate for as
    /// long as the object exists.
    /// </summary>
    private void ChangeTitle()
    {
        titleLabel.ChangeAlphaAnimation(1, 0, UIView.AnimationCurveOption.EaseIn, () =>
        {
            if (titleLabel.text == DatatableManager.GetUIText(UIText.DOWNLOAD_TITLE))
            {
                titleLabel.text = DatatableManager.GetUIText(UIText.DOWNLOAD_SLOW_MESSAGE);
            }
            else
            {
                titleLabel.text = DatatableManager.GetUIText(UIText.DOWNLOAD_TITLE);
            }

            titleLabel.ChangeAlphaAnimation(1, 1, UIView.AnimationCurveOption.EaseOut, () =>
            {
                Invoke("ChangeTitle", 3);
            });
        });
    }

    private void ShowDownloadAlert1(Action downloadStartEvent)
    {
        // Unlike the story voice alert, this uses floating-point division, so 5,767,168 bytes
        // gives 5.5 for the beyond-1MB format.
        double megaByte = downloadTotal / 1048576.0;

        string unit = megaByte < 1 ? DatatableManager.GetUIText(UIText.DOWNLOAD_UNDER_1MB) : string.Format(DatatableManager.GetUIText(UIText.DOWNLOAD_BEYOND_1MB), megaByte);

        string title = string.Format(DatatableManager.GetUIText(UIText.DOWNLOAD_ALERT1_TITLE), unit);

		SSEventChecker.inst.CheckStep(SSEventChecker.Step.Show_DataDownloadInformation);

        // Confirm starts the download and then runs the caller's event; cancel leads to
        // ShowDownloadAlert2.
        SSAlertView.ShowConfirmCancelAlertView(title, (alertView) =>
        {
            Inst.StartDownload();

            if (downloadStartEvent != null)
            {
                downloadStartEvent();
            }
        }, (alertView) =>
        {
            ShowDownloadAlert2(downloadStartEvent);
        });
    }

    /// <summary>
    /// Declining the download leaves no way to continue: confirming this alert disposes the process
    /// threads, kills the current process and calls Application.Quit.
    /// </summary>
    private void ShowDownloadAlert2(Action downloadStartEvent)
    {
        SSAlertView.ShowConfirmAlertView(UIText.DOWNLOAD_ALERT2_TITLE, (alertView) =>
        {
            foreach (ProcessThread thread in Process.GetCurrentProcess().Threads)
            {
                thread.Dispose();
            }
            Process.GetCurrentProcess().Kill();

            Application.Quit();
        });
    }

    #region UI Event
    private void Show()
    {
        downloadView.gameObject.SetActive(true);

        downloadView.ChangePositionAnimation(0.5f, 0, 0, UIView.AnimationCurveOption.EaseOut);

        // isDownloading becomes true when showing starts and false as soon as hiding starts,
        // before the hide animation ends.
        _isDownloading = true;
    }

    private void Hide()
    {
        // Animates the view to y -1136 over 0.5 seconds; deactivation and the gauge reset wait for
        // FinishHideAnimation.
        downloadView.ChangePositionAnimation(0.5f, 0, -1136, UIView.AnimationCurveOption.EaseOut, FinishHideAnimation);

        _isDownloading = false;
    }

    private void FinishHideAnimation()
    {
        gauge.currentValue = 0;

        downloadView.gameObject.SetActive(false);
    }
    #endregion

    /// <summary>
    /// Removes in place every path whose first '/' segment names a folder meant for another build.
    /// Without asset bundles, both ios and android folders are removed; with them, raw and the
    /// other mobile platform's folder are removed, and any other platform falls back to ios and
    /// android. Example: with asset bundles on Android, "ios/ui/a" and "raw/b" are removed and
    /// "android/ui/a" stays.
    /// </summary>
    private void RemovePlatformDependencyFiles(List<string> fileNameList)
    {
        if (fileNameList == null || fileNameList.Count == 0)
        {
            return;
        }

        RuntimePlatform pf = ResourceManager.Inst.currentPlatform;

        string[] depend = new string[] { "ios", "android" };

        if (ResourceManager.Inst.enableAssetBundle)
        {
            switch (pf)
            {
                case RuntimePlatform.IPhonePlayer:
                    depend[0] = "raw";
                    depend[1] = "android";
                    break;
                case RuntimePlatform.Android:
                    depend[0] = "raw";
                    depend[1] = "ios";
                    break;
                default:
                    depend[0] = "ios";
                    depend[1] = "android";
                    break;
            }
        }

        for (int i = 0; i < fileNameList.Count; i++)
        {
            string[] name = fileNameList[i].Split('/');

            if (name.Length == 0)
            {
                continue;
            }

            if (name[0] == depend[0] || name[0] == depend[1])
            {
                fileNameList.RemoveAt(i);
                // Makes up for RemoveAt shifting the next element into slot i.
                --i;
            }
        }
    }

    /// <summary>
    /// Expects IsCheck to have filled downloadFileNameList and downloadTotal; it starts every
    /// download at once and updates the gauge and label from their callbacks.
    /// </summary>
    private void StartDownload()
    {
        if (downloadFileNameList.Count == 0)
        {
            return;
        }

        // Every callback captures both counters, so each completion sees totals across all
        // downloads.
        int downloadCount = 0;
        long downloadSize = 0;

        percentLabel.text = string.Empty;

        gauge.maxValue = downloadTotal;

        Show();

        for (int i = 0; i < downloadFileNameList.Count; ++i)
        {
            string id = downloadFileNameList[i];

            AL.PersistentStore.Inst.DownloadObject(id, (data) =>
            {
                downloadCount += 1;

                if (data == null)
                {
                    UnityEngine.Debug.LogWarning(id);
                }
                else
                {
                    // Failed downloads add nothing here, so after any failure the gauge stops
                    // short of downloadTotal even though the view still hides.
                    downloadSize += data.Length;
                }

                gauge.ChangeCurrentValueAnimation(0.3f, downloadSize);

                if (percentLabel != null)
                {
					percentLabel.text = string.Format(DatatableManager.GetUIText(UIText.DOWNLOAD_PROGRESS), downloadCount, downloadFileNameList.Count);
                }

                // The view hides once every callback has arrived, whether or not each download
                // succeeded.
                if (downloadCount >= downloadFileNameList.Count)
                {
                    Hide();
                }
            }, false);
        }
    }
    #endregion
}
