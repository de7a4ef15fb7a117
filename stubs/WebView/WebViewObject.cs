// Stand-in for the web view plugin's WebViewObject (no native web view is available here).
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A web view laid over the screen. There is no browser to draw a page, so it keeps what it is
/// given (page, visibility, margins) and reports a loaded page as started and then loaded on the
/// following frames; a page's script callback can be raised with CallFromJS.
/// </summary>
public class WebViewObject : MonoBehaviour
{
    private Action<string> onCallback;
    private Action<string> onError;
    private Action<string> onHttpError;
    private Action<string> onLoaded;
    private Action<string> onStarted;

    /// <summary>The page last asked for.</summary>
    public string Url { get; private set; }

    /// <summary>Margins from the screen edges, in pixels.</summary>
    public int MarginLeft { get; private set; }
    public int MarginTop { get; private set; }
    public int MarginRight { get; private set; }
    public int MarginBottom { get; private set; }

    private bool isVisible;

    /// <summary>Sets the handlers for a page's callback, errors, page start and page end.</summary>
    public void Init(Action<string> cb = null, Action<string> err = null, Action<string> httpErr = null, Action<string> ld = null, Action<string> started = null)
    {
        onCallback = cb;
        onError = err;
        onHttpError = httpErr;
        onLoaded = ld;
        onStarted = started;
    }

    /// <summary>Opens a page; an empty address is reported as an error.</summary>
    public void LoadURL(string url)
    {
        Url = url;
        if (string.IsNullOrEmpty(url))
        {
            if (onError != null)
            {
                onError("empty url");
            }
            return;
        }
        StartCoroutine(Load(url));
    }

    public void SetVisibility(bool visible)
    {
        isVisible = visible;
    }

    public bool GetVisibility()
    {
        return isVisible;
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        MarginLeft = left;
        MarginTop = top;
        MarginRight = right;
        MarginBottom = bottom;
    }

    /// <summary>Raises the page's script callback with a message, as the page would.</summary>
    public void CallFromJS(string message)
    {
        if (onCallback != null)
        {
            onCallback(message);
        }
    }

    private IEnumerator Load(string url)
    {
        yield return null;
        if (onStarted != null)
        {
            onStarted(url);
        }
        yield return null;
        // A later LoadURL replaces this page.
        if (Url == url && onLoaded != null)
        {
            onLoaded(url);
        }
    }
}
