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
			// browser.
			Process.Start(new ProcessStartInfo
			{
				FileName = url,
				UseShellExecute = true
			});
		}
	}
}
