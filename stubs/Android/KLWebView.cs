// Stand-in for the Java web view plugin (com.ixnorex.mwyzchs.KLWebView): keeps the last rectangle, URL or HTML.
using com.unity3d.player;

namespace com.ixnorex.mwyzchs
{
	public class KLWebView
	{
		static readonly KLWebView instance = new KLWebView();
		public bool Created;
		public float X, Y, Width, Height;
		public string Url, Html;

		public static KLWebView getInstance() { return instance; }

		public void createWebView(float x, float y, float w, float h)
		{
			UnityPlayer.Record(nameof(createWebView), x, y, w, h);
			Created = true;
			X = x; Y = y; Width = w; Height = h;
		}

		public void webSetPosition(float x, float y, float w, float h)
		{
			UnityPlayer.Record(nameof(webSetPosition), x, y, w, h);
			X = x; Y = y; Width = w; Height = h;
		}

		public void webLoadUrl(string url)
		{
			UnityPlayer.Record(nameof(webLoadUrl), url);
			Url = url;
			Html = null;
		}

		public void webLoadData(string data)
		{
			UnityPlayer.Record(nameof(webLoadData), data);
			Html = data;
			Url = null;
		}

		public void destroyWebView()
		{
			UnityPlayer.Record(nameof(destroyWebView));
			Created = false;
		}
	}
}
