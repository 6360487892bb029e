/*
 * Runs one file download as a Unity coroutine on top of a WebClient, and reports start, progress
 * and the final outcome to a listener. run() checks the file record, creates the target directory
 * and starts an async download into a "_DLTMP" file. It then polls every half second while the
 * WebClient callbacks, on another thread, update mMessage and the progress. The completion
 * callback sets the outcome and then sets the static mClient to null, which ends the polling. On
 * success the temp file replaces the target; otherwise it is deleted. mClient is shared by all
 * instances, so starting a run disposes whatever client came before.
 */
using System;
using System.Net;
using System.IO;
using System.Collections;
using UnityEngine;
using System.ComponentModel;

public class UNDLRunnable
{

    public string dlError = string.Empty;

    private UNDLFile dlFile;
    private float dlProgress;

    private UNDLRunnableListener runnableListener;
    private static DLClient mClient;

    // keeps the response: .NET's CancelAsync stops a transfer only after its whole body, closing the response stops it at once
    private class DLClient : WebClient
    {
        public WebResponse response;
        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            // Stores each response as it is created, so cancelDownload can close it while the body
            // is still arriving.
            return response = base.GetWebResponse(request, result);
        }
    }

    /// <summary>
    /// Hand-off between callbacks and run(). 0 means nothing is pending. PROGRESS is set only from
    /// 0 and cleared by run() after it reports. A completion tag overwrites whatever is there and
    /// is never cleared.
    /// </summary>
    int mMessage;
    public UNDLRunnable(UNDLFile file, UNDLRunnableListener listener)
    {
        this.dlFile = file;
        this.runnableListener = listener;
    }

    public UNDLFile getDlFile()
    {
        return this.dlFile;
    }
    public void cancelDownload()
    {
        Debug.Log("cancelDownload() name = " + dlFile.getName());
        DLClient client = mClient; // the completion callback nulls mClient on another thread
        if (client != null)
        {
            // CancelAsync makes the completion callback see e.Cancelled, so the outcome is
            // reported as CANCEL rather than FAIL.
            client.CancelAsync();
            if (client.response != null)
                client.response.Close();
        }
    }

    public IEnumerator run()
    {
        // Each failed check reports FAIL and ends the coroutine before any client exists, which
        // lets the tool move to the next queued file.
        if(dlFile == null)
        {
            dlError = "dlFile == null!";
            if (this.runnableListener != null)
            {
                this.runnableListener.downloadRtn(UNDLTool.TAG_DOWNLOAD_FAIL, this);
            }
            yield break;
        }


        if(string.IsNullOrEmpty(dlFile.getPath()))
        {
            dlError = "dlFile==null!";
            if (this.runnableListener != null)
            {
                this.runnableListener.downloadRtn(UNDLTool.TAG_DOWNLOAD_FAIL, this);
            }
            yield break;
        }
        // TryCreate also yields the Uri handed to DownloadFileAsync; only absolute URIs are
        // accepted.
        if(string.IsNullOrEmpty(dlFile.getUrl()) || !Uri.TryCreate(dlFile.getUrl(), UriKind.Absolute, out Uri url))
        {
            dlError = "dlFile url is null or invalid!";
            if (this.runnableListener != null)
            {
                this.runnableListener.downloadRtn(UNDLTool.TAG_DOWNLOAD_FAIL, this);
            }
            yield break;
        }
        if(string.IsNullOrEmpty(dlFile.getName()))
        {
            dlError = "dlFile name is null!";
            if (this.runnableListener != null)
            {
                this.runnableListener.downloadRtn(UNDLTool.TAG_DOWNLOAD_FAIL, this);
            }
            yield break;
        }

        string path=dlFile.getPath();
        if(Directory.Exists(path)==false)
        {
            Directory.CreateDirectory(path);
        }

        if (this.runnableListener != null)
        {
            this.runnableListener.downloadRtn(UNDLTool.TAG_DOWNLOAD_START, this);
        }

        if(mClient!=null)
            mClient.Dispose();

        mClient = new DLClient();
        // The handlers are instance methods, so the shared client's callbacks update this
        // runnable's mMessage and file.
        mClient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadFileCompletedCallback);
        mClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgressChangedCallback);
        string fileName = dlFile.getPath() + Path.DirectorySeparatorChar + dlFile.getName();
        // The download goes to a side file, e.g. directory "/dl" and name "a.mp4" give
        // "/dl/a.mp4_DLTMP", so a partial download never sits under the final name.
        mClient.DownloadFileAsync(url, fileName + "_DLTMP");
       
        while (true)
        {
            if (mClient == null)
                break;
            // Progress is reported at most once per half-second poll; the progress events between
            // polls are merged into that one report.
            if(mMessage==UNDLTool.TAG_DOWNLOAD_PROGRESS)
            {
                runnableListener.downloadRtn(mMessage, this);
                mMessage=0;
            }
            yield return new WaitForSeconds(0.5f);
        }

        //判断临时文件是否存在要不改名留下不然删除掉临时文件
        if (File.Exists(fileName + "_DLTMP"))
        {
            // Only SUCCESS keeps the data. The existing target is deleted first because File.Move
            // throws if the destination exists.
            if (mMessage == UNDLTool.TAG_DOWNLOAD_SUCCESS)
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
                File.Move(fileName + "_DLTMP", fileName);
            }
            else
                File.Delete(fileName + "_DLTMP");
        }
        
       // Passes on the completion tag, which tells UNDLTool to drop this runnable and start the
       // next one.
       runnableListener.downloadRtn(mMessage, this);
    }

    private void DownloadFileCompletedCallback(object sender, AsyncCompletedEventArgs e)
    {
        if(e.Error!=null && !e.Cancelled) // .NET's WebClient reports a cancel with an error too
        {
            dlError = e.Error.ToString();
            mMessage = UNDLTool.TAG_DOWNLOAD_FAIL;
        }
        else if(e.Cancelled)
        {
            mMessage=UNDLTool.TAG_DOWNLOAD_CANCEL;
        }
        else
        {
            mMessage=UNDLTool.TAG_DOWNLOAD_SUCCESS;
        }
        mClient.Dispose(); // after the outcome: run() takes mClient == null as the end
        mClient = null;
    }

    private void DownloadProgressChangedCallback(object sender, DownloadProgressChangedEventArgs e)
    {
        // Converts the 0–100 percentage to a fraction, e.g. 37 becomes 0.37, and stores it on the
        // file for the listener to read.
        dlProgress = e.ProgressPercentage / 100.0f;
        dlFile.setProgress(dlProgress);
        // Checking for 0 means a progress event cannot overwrite a completion tag that is already
        // set.
        if(mMessage==0)
            mMessage=UNDLTool.TAG_DOWNLOAD_PROGRESS;
    }


}
