/*
 * Web view contract: load URLs, receive string event callbacks, set visibility and size, and
 * release the view.
 */
namespace WebView.Extension {
    internal interface IWebViewHandlerForUGUI {
        void LoadURL(string url);
        void OnCallBack(string mag);
        void OnLoaded(string mag);
        void OnError(string mag);
        void OnHttpError(string mag);
        void OnStarted(string mag);
        void SetVisibility(bool visible);
        void SetViewSizeByParent();
        void ReleaseWebView();
    }
}
