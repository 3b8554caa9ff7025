/*
 * Lets a host app talk to the perception server over named pipes by wrapping a JSON direct-routed
 * IPC provider. The constructor opens the client's own pipe under clientPipeName and registers two
 * notification handlers, which raise incoming status-changed and restart messages again as .NET
 * events. Each request method gets a connected peer for the server pipe named in IpcConstValues,
 * sends a request object on its route and awaits the typed response. Dispose shuts down the
 * underlying provider, so no requests or notifications are handled after it.
 */
using dotnetCampus.Ipc;
using dotnetCampus.Ipc.Context;
using dotnetCampus.Ipc.Pipes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using dotnetCampus.Ipc.IpcRouteds.DirectRouteds;
using static Taldevan.DocumentPerception.Communication.IpcConstValues;
// ReSharper disable once CheckNamespace

namespace Taldevan.DocumentPerception.Communication;

/// <summary>
/// 感知服务客户端
/// </summary>
public class PerceptionClient : IDisposable
{
    /// <inheritdoc cref="PerceptionClient" />
    public PerceptionClient(string clientPipeName, Func<string> appSource)
    {
        // A delegate is stored instead of a string, so the fetch and sync methods read the current
        // source value at the moment of each call.
        _appSource = appSource;
        _ipcDirectRoutedProvider = CreateJsonIpcDirectRoutedProvider(clientPipeName);
        // Both handlers are registered before StartServer, so they are already in place when the
        // pipe begins accepting messages.
        _ipcDirectRoutedProvider.AddNotifyHandler<DocumentPerceptionStatusChangedInfo>(
            DocumentPerceptionStatusChangedRoutedPath, OnDocumentStatusChanged);
        _ipcDirectRoutedProvider.AddNotifyHandler<RestartDocumentPerceptionInfo>(RestartDocumentPerceptionRoutedPath,
            OnRestartDocumentPerception);
        _ipcDirectRoutedProvider.StartServer();
    }

    /// <summary>
    /// 文档感知状态变化事件
    /// </summary>
    public event EventHandler<DocumentPerceptionStatusChangedInfo>? DocumentPerceptionStatusChanged;

    /// <summary>
    /// 重启文档感知事件
    /// </summary>
    public event EventHandler<RestartDocumentPerceptionInfo>? RestartDocumentPerception;

    /// <summary>
    /// 获取文档页信息
    /// </summary>
    /// <param name="documentId">文档ID</param>
    /// <param name="documentType">文档类型</param>
    /// <param name="documentName">文档名称</param>
    /// <param name="uid">用户ID</param>
    /// <param name="token">用户Token</param>
    /// <returns></returns>
    public async Task<QueryDocumentInfoResponse>
        FetchDocumentInfosAsync(string documentId, int documentType, string documentName, string uid, string token)
    {
        // The pipe name is read from the settable IpcConstValues property on each call. Changing
        // it redirects later requests but not one already sent.
        var client = await _ipcDirectRoutedProvider.GetAndConnectClientAsync(PerceptionServerCommunicationPipeName);
        var response = await client.GetResponseAsync<QueryDocumentInfoResponse>(FetchDocumentInfosRoutedPath, new QueryDocumentInfoRequest
        {
            DocumentId = documentId,
            Uid = uid,
            Token = token,
            DocumentType = documentType,
            DocumentName = documentName,
            Source = _appSource.Invoke()
        });
        // The response is returned exactly as received, with no null fallback. Unlike the start
        // and show methods, callers must check for null and then read Success and Data themselves.
        return response;
    }

    /// <summary>
    /// 同步文档页
    /// </summary>
    /// <param name="documentId">文档ID</param>
    /// <param name="documentType">文档类型</param>
    /// <param name="documentName">文档名称</param>
    /// <param name="uid">用户ID</param>
    /// <param name="token">用户Token</param>
    /// <param name="pageInfos"></param>
    /// <param name="totalCount">总页数</param>
    public async Task<SyncDocumentPagesResponse> SyncDocumentPagesAsync(string documentId, int documentType,
        string documentName,
        string uid, string token, System.Collections.Generic.IReadOnlyList<DocumentPageInfo> pageInfos, int totalCount)
    {
        var client = await _ipcDirectRoutedProvider.GetAndConnectClientAsync(PerceptionServerCommunicationPipeName);
        // totalCount is sent as DocumentPageCount and does not depend on how many entries
        // pageInfos holds. For example, 2 synced entries of a 10-page document send pageInfos with
        // 2 items and DocumentPageCount=10.
        var response = await client.GetResponseAsync<SyncDocumentPagesResponse>(SyncDocumentPagesRoutedPath, new SyncDocumentPagesRequest
        {
            DocumentId = documentId,
            DocumentType = documentType,
            DocumentName = documentName,
            Uid = uid,
            Token = token,
            PageInfos = pageInfos,
            Source = _appSource.Invoke(),
            DocumentPageCount = totalCount,
        });
        return response;
    }


    /// <summary>
    /// 开始文档感知
    /// </summary>
    /// <param name="documentId"></param>
    /// <param name="uid"></param>
    /// <param name="token"></param>
    /// <param name="source"></param>
    /// <param name="pageInfos"></param>
    /// <returns></returns>
    public async Task<bool> StartDocumentPerceptionAsync(string documentId, string uid, string token, string source,
        System.Collections.Generic.IReadOnlyList<DocumentPageInfo> pageInfos)
    {
        var client = await _ipcDirectRoutedProvider.GetAndConnectClientAsync(PerceptionServerCommunicationPipeName);
        // Source comes from the caller's parameter here, not from _appSource as in the fetch and
        // sync methods.
        var response = await client.GetResponseAsync<StartDocumentPerceptionResponse>(StartDocumentPerceptionRoutedPath, new StartDocumentPerceptionRequest
        {
            DocumentId = documentId,
            Uid = uid,
            Token = token,
            Source = source,
            PageInfos = pageInfos,
        });
        // A null response counts as false, so a missing reply looks the same as a failed start.
        // The server's Message is discarded.
        return response?.Success ?? false;
    }

    /// <summary>
    /// 文档浮窗显示感知结果
    /// </summary>
    public async Task<bool> ShowDocumentPerceptionResultAsync(string documentId,
        IReadOnlyList<DocumentPageInfo> pageInfos, RelativePoint relativePoint)
    {
        var client = await _ipcDirectRoutedProvider.GetAndConnectClientAsync(PerceptionServerCommunicationPipeName);
        // Looks up the first running process with that name, if there is one. If none is found,
        // the foreground grant is skipped and the request is still sent.
        var process =
            System.Diagnostics.Process.GetProcessesByName("NorvavanScreenPerception").FirstOrDefault();
        if (process != null)
        {
            // This Win32 call lets that process bring its own window to the foreground. It runs
            // before the request is sent, so the grant is already in effect when the process shows
            // the result.
            AllowSetForegroundWindow(process.Id);
        }

        var response = await client.GetResponseAsync<ShowDocumentPerceptionResultResponse>(
            ShowDocumentPerceptionResultRoutedPath, new ShowDocumentPerceptionResultRequest
            {
                DocumentId = documentId,
                PageInfos = pageInfos,
                RelativePoint = relativePoint
            });

        // As in the start method, a null response is reported as false and Message is dropped.
        return response?.Success ?? false;
    }

    private void OnDocumentStatusChanged(DocumentPerceptionStatusChangedInfo info)
    {
        // Raises the notification again with this client as sender. If nothing is subscribed, the
        // message is silently ignored.
        DocumentPerceptionStatusChanged?.Invoke(this, info);
    }

    private void OnRestartDocumentPerception(RestartDocumentPerceptionInfo info)
    {
        RestartDocumentPerception?.Invoke(this, info);
    }

    private JsonIpcDirectRoutedProvider CreateJsonIpcDirectRoutedProvider(string pipeName)
    {
        // The provider is created with AutoReconnectPeers enabled and the library's LocalOneByOne
        // task scheduling for handling IPC work.
        var ipcProvider = new IpcProvider(pipeName,
            new IpcConfiguration { AutoReconnectPeers = true, IpcTaskScheduling = dotnetCampus.Ipc.Threading.IpcTaskScheduling.LocalOneByOne});
        return new JsonIpcDirectRoutedProvider(ipcProvider);
    }

    public void Dispose()
    {
        // Disposes the IpcProvider behind the routed provider, which also ends the pipe server
        // started in the constructor.
        _ipcDirectRoutedProvider.IpcProvider.Dispose();
    }

    /// <summary>
    /// Imported from user32, so ShowDocumentPerceptionResultAsync depends on Windows.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern bool AllowSetForegroundWindow(int dwProcessId);

    private readonly JsonIpcDirectRoutedProvider _ipcDirectRoutedProvider;
    private readonly Func<string> _appSource;
}
