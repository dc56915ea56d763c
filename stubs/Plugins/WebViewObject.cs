// Stand-in for the web-view plug-in component (WebViewObject): keeps the bundle name, URL and visibility it is told
// and shows nothing.
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string BundleName { get; private set; }
	public string Url { get; private set; }
	public bool Visibility { get; private set; }

	public void WebViewBundleNameSet(string name) { BundleName = name; }

	public void Init() { }

	public void LoadURL(string url) { Url = url; }

	public void SetMargins(int left, int top, int right, int bottom) { }

	public void SetScrollable(bool scrollable) { }

	public void SetVisibility(bool visibility) { Visibility = visibility; }

	/// <summary>No page runs here.</summary>
	public void EvaluateJS(string js) { }
}
