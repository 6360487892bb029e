/*
 * Queues UNDLFile downloads and runs them one after another, each as an UNDLRunnable coroutine on
 * this component. downloadFile adds a runnable unless one with the same file name is already
 * listed, and starts it if nothing is running. Each runnable reports back through downloadRtn,
 * which forwards start, progress and outcome events to the registered UNDLToolCallbackListener. A
 * success, failure or cancel removes the finished runnable from the list, clears the current slot
 * and starts whatever is now at the head.
 */
using System;
using System.Net;
using System.Collections.Generic;
using UnityEngine;

public class UNDLTool : MonoBehaviour, UNDLRunnableListener
{

    public const int TAG_DOWNLOAD_SUCCESS = 100;
    public const int TAG_DOWNLOAD_CANCEL = 101;
    public const int TAG_DOWNLOAD_FAIL = 102;
    public const int TAG_DOWNLOAD_START = 103;
    public const int TAG_DOWNLOAD_PROGRESS = 104;

    private static UNDLTool instance;
    /// <summary>
    /// The runnable whose coroutine is active; null means idle, which is the only state in which
    /// downloadFile starts the head of the list.
    /// </summary>
    private UNDLRunnable currentDLRunnable;
    /// <summary>
    /// Pending downloads in order; the running one stays at index 0 until its outcome removes it.
    /// </summary>
    private List<UNDLRunnable> runnables = new List<UNDLRunnable>();
    void Awake()
    {
        UNDLTool.instance = this;
        // Makes WebRequest create requests whose URI matches the "http" prefix through
        // HttpRequestCreator, which the WebClient in UNDLRunnable uses.
        WebRequest.RegisterPrefix("http", new HttpRequestCreator());
    }

    public static UNDLTool getInstance()
    {
        return instance;
    }

    private UNDLToolCallbackListener callbackListener;

    public void setCallbackListener(UNDLToolCallbackListener listener)
    {
        this.callbackListener = listener;
    }

    public void downloadFile(UNDLFile dlFile)
    {
        // A duplicate name is dropped silently, including the name of the file now downloading,
        // because that file stays in the list until it finishes.
        if(!checkExistDownloadFile(dlFile))
        {
            UNDLRunnable dlRunnable=new UNDLRunnable(dlFile, this);      
            this.runnables.Add(dlRunnable);
            if (this.currentDLRunnable == null)
            {
                this.StartDownload();
            }
        }
    }

    private void StartDownload()
    {
        // With an empty list nothing starts, and currentDLRunnable keeps the null the outcome
        // callbacks set before calling here.
        if(this.runnables.Count > 0)
        {
            this.currentDLRunnable = this.runnables[0];
            base.StartCoroutine(this.runnables[0].run());
        }
    }
    /// <summary>
    /// Every runnable's cancelDownload targets the same static client, so this cancels the active
    /// transfer. After Clear, that transfer's CANCEL outcome finds nothing to remove and nothing to
    /// start.
    /// </summary>
    public void CancelDownload()
    {
        for(int i=0;i<this.runnables.Count;i++)
        {
            this.runnables[i].cancelDownload();
        }
        this.runnables.Clear();
    }

    /// <summary>
    /// Clears the queue without cancelling. The active download runs on, and currentDLRunnable
    /// stays set until it finishes, so files added in the meantime wait until then.
    /// </summary>
    public void SetDownLoadState()
    {
        Debug.Log("setIsCancleDownLoad()");
        this.runnables.Clear();
    }

    /// <summary>
    /// Matches on file name only, e.g. two files named "a.mp4" with different URLs or directories
    /// count as the same download.
    /// </summary>
    private bool checkExistDownloadFile(UNDLFile dlFile)
    {
        bool isExist = false;
        int size = this.runnables.Count;
        if (size <= 0)
        {
            isExist = false;
            return isExist;
        }

        for (int i = 0; i < size; i++)
        {
            UNDLRunnable runnable = this.runnables[i];
            if (dlFile.getName() == runnable.getDlFile().getName())
            {
                isExist = true;
                break;
            }
        }
        return isExist;
    }

    /// <summary>
    /// Tags other than the five defined constants, such as 0, are ignored.
    /// </summary>
    public void downloadRtn(int tag, UNDLRunnable runnable)
    {
        switch(tag)
        {
            case TAG_DOWNLOAD_START:
                this.callbackDLStart(runnable);
                break;
            case TAG_DOWNLOAD_SUCCESS:
                this.callbackDLSuccess(runnable);
                break;
            case TAG_DOWNLOAD_CANCEL:
                this.callbackDLCancel(runnable);
                break;
            case TAG_DOWNLOAD_FAIL:
                this.callbackDLFail(runnable);
                break;
            case TAG_DOWNLOAD_PROGRESS:
                this.callbackDLProgress(runnable);
                break;
            default:
                break;
        }
    }

    private void callbackDLStart(UNDLRunnable runnable)
    {
        if(this.callbackListener != null)
        {
            this.callbackListener.downloadStartRtn(runnable.getDlFile().getName());
        }
    }

    private void callbackDLCancel(UNDLRunnable runnable)
    {
        Debug.Log("callbackDLCancel() name=" + runnable.getDlFile().getName());
        this.currentDLRunnable = null;
        this.runnables.Remove(runnable);
        if (this.callbackListener != null)
        {
            this.callbackListener.downloadCancelRtn(runnable.getDlFile().getName());
        }
        this.StartDownload();
    }

    private void callbackDLSuccess(UNDLRunnable runnable)
    {
        Debug.Log("callbackDLSuccess() name=<color=green>" + runnable.getDlFile().getName() + "</color>");
        this.currentDLRunnable = null;
        this.runnables.Remove(runnable);
        if (this.callbackListener != null)
        {
            // Fires downloadallSuccess before downloadSuccessRtn, and only when this success
            // emptied the list.
            if (this.runnables.Count == 0)
            {
                this.callbackListener.downloadallSuccess(runnable.getDlFile().getName());
            }
            this.callbackListener.downloadSuccessRtn(runnable.getDlFile().getName());
        }
        this.StartDownload();
    }

    private void callbackDLFail(UNDLRunnable runnable)
    {
        Debug.LogError("callbackDLFail() name:" + runnable.getDlFile().getName() +" error:"+runnable.dlError);
        this.currentDLRunnable = null;
        this.runnables.Remove(runnable);
        if (this.callbackListener != null)
        {
            this.callbackListener.downloadFailRtn(runnable.getDlFile().getName(), runnable.dlError);
        }
        this.StartDownload();
    }

    private void callbackDLProgress(UNDLRunnable runnable)
    {
        if (this.callbackListener != null)
        {
            this.callbackListener.downloadProgressRtn(runnable.getDlFile().getName(), runnable.getDlFile().getProgress());
        }
    }

 
    /// <summary>
    /// Creates requests through WebRequest.CreateHttp; registered for the "http" prefix in Awake.
    /// </summary>
    public class HttpRequestCreator : IWebRequestCreate
    {
        public WebRequest Create(Uri uri)
        {
            return WebRequest.CreateHttp(uri);
        }
    }
}
