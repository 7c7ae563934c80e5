using System.Diagnostics;
using QuariDor.Utils.Extensions;

namespace QuariDor.Utils.Browser
{
	public class BrowserLauncher : IBrowserLauncher
	{
		public void OpenExternalBrowser(string url)
		{
			url.IfNullThrowArgumentNullException();
			
			// With shell execute, the system default handler opens the URL, normally the default
			// browser. Mono's shell execute opens no URL, so on Unix the URL goes to xdg-open.
			bool onUnix = System.Environment.OSVersion.Platform == System.PlatformID.Unix;
			Process.Start(new ProcessStartInfo
			{
				FileName = onUnix ? "xdg-open" : url,
				Arguments = onUnix ? "\"" + url + "\"" : string.Empty,
				UseShellExecute = true
			});
		}
	}
}
