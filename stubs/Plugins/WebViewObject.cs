// Stand-in for the web-view plug-in component (WebViewObject): keeps what it is told (URL, margins, visibility,
// scrolling, bundle name, scripts) and shows nothing.
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	public string BundleName { get; private set; }
	public bool IsInitialized { get; private set; }
	public string Url { get; private set; }
	public int MarginLeft { get; private set; }
	public int MarginTop { get; private set; }
	public int MarginRight { get; private set; }
	public int MarginBottom { get; private set; }
	public bool Scrollable { get; private set; }
	public bool Visibility { get; private set; }
	public List<string> EvaluatedJS { get; } = new List<string>();

	public void WebViewBundleNameSet(string name) { BundleName = name; }

	public void Init() { IsInitialized = true; }

	public void LoadURL(string url) { Url = url; }

	public void SetMargins(int left, int top, int right, int bottom)
	{
		MarginLeft = left;
		MarginTop = top;
		MarginRight = right;
		MarginBottom = bottom;
	}

	public void SetScrollable(bool scrollable) { Scrollable = scrollable; }

	public void SetVisibility(bool visibility) { Visibility = visibility; }

	/// <summary>No page runs here; the script is only kept.</summary>
	public void EvaluateJS(string js) { EvaluatedJS.Add(js); }
}
