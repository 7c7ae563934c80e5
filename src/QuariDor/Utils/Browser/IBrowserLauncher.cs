/*
 * Contract for opening a URL in an external browser.
 */
namespace QuariDor.Utils.Browser
{
    public interface IBrowserLauncher
	{
		void OpenExternalBrowser(string url);
	}
}
